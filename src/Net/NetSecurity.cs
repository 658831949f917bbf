/*
 * Defines the key-exchange contract: send GetPublicKeyCopy to the peer, pass the peer's key to
 * Initialize, and call Encrypt and Decrypt only once Initialized is true.
 */
using System.Security.Cryptography;
using GallaVia.Security;

namespace GallaVia.Net
{
    public abstract class NetSecurity
    {
        public abstract bool Initialized { get; }

        public abstract byte[] GetPublicKeyCopy();
        public abstract void Initialize(byte[] targetPublicKey);
        public abstract byte[] Encrypt(ByteList data);
        public abstract byte[] Encrypt(byte[] data);
        public abstract byte[] Decrypt(byte[] data);
    }
}
