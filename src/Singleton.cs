/*
 * Lazily creates one T on first Instance access; ResetInstance makes the next access create
 * another.
 */
namespace GallaVia
{
	public class Singleton<T> where T : Singleton<T>, new () {
		private static T _instance;

		protected static T Instance => _instance ?? (_instance = new T());

		public static void ResetInstance () {
			_instance = null;
		}
	}
}
