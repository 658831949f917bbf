/*
 * Does the same key exchange with Windows CNG. Initialize imports the peer's ECC public key blob
 * and derives key material that serves as the AES key. Each encrypted message is a fresh random IV
 * followed by the ciphertext, and Decrypt splits it back apart at the IV length.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace GallaVia.Net
{
    public class NetSecurityCng : NetSecurity, IDisposable
    {
        protected readonly ECDiffieHellmanCng diffieHellman = new ECDiffieHellmanCng();
        protected byte[] key;

        public override bool Initialized => key != null;

        public override byte[] GetPublicKeyCopy() => diffieHellman.PublicKey.ToByteArray();
        public override void Initialize(byte[] targetPublicKey) => key = diffieHellman.DeriveKeyMaterial(CngKey.Import(targetPublicKey, CngKeyBlobFormat.EccPublicBlob));
        public override byte[] Encrypt(ByteList data) => Encrypt(data.ToArray());
        public override byte[] Encrypt(byte[] data)
        {
            using (var aes = new AesCng() { Key = key })
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The IV is written unencrypted ahead of the ciphertext so Decrypt can read it
                    // back.
                    memoryStream.Write(aes.IV, 0, aes.IV.Length);
                    using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                        // Closing flushes the final padded block into the memory stream; ToArray
                        // still works on a closed MemoryStream.
                        cryptoStream.Close();
                        return memoryStream.ToArray();
                    }
                }
            }
        }
        public override byte[] Decrypt(byte[] data)
        {
            using (var aes = new AesCng() { Key = key })
            {
                // Takes the leading IV-sized bytes as the IV; the rest is ciphertext.
                aes.IV = data.Take(aes.IV.Length).ToArray();
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, aes.IV.Length, data.Length - aes.IV.Length);
                        cryptoStream.Close();
                        return memoryStream.ToArray();
                    }
                }
            }
        }

        public virtual void Dispose()
        {
            diffieHellman?.Dispose();
        }
    }
}
