/*
 * Declares an internal class whose only constructor does nothing.
 */
namespace GallaVia.Security {
    class HashBC {
        public HashBC() {
        }
    }
}
