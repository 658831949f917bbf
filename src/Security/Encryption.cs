/*
 * Encrypts bytes or text with a password and reverses it, in one self-contained format. Encrypt
 * draws a fresh random salt and IV, derives a 32-byte key from the password and salt, encrypts
 * with Rijndael in CBC mode, and returns salt, IV and ciphertext joined in that order. Decrypt
 * slices those three parts back out at fixed 32-byte offsets and derives the same key, so both
 * methods must share Keysize and DerivationIterations. The string overloads carry the ciphertext
 * as Base64.
 */
using System.Security.Cryptography;
using System.Text;
using System;
using System.IO;
using System.Linq;

namespace GallaVia.Security {
    [Obsolete("Use the new AESBC instead")]
    public static class Encryption {
        /// <summary>
        /// In bits; Keysize / 8 gives 32 bytes, the length of the key, the salt and the IV, and the
        /// Rijndael block size as well.
        /// </summary>
        private const int Keysize = 256;
        private const int DerivationIterations = 1000;

        public static string Encrypt(string plainText, string passPhrase) => Convert.ToBase64String(Encrypt(ByteConverter.GetBytes(plainText), ByteConverter.GetBytes(passPhrase)));
        public static byte[] Encrypt(byte[] data, byte[] password) {
            var saltStringBytes = GenerateRandomEntropy();
            var ivStringBytes = GenerateRandomEntropy();
            using (var passwordBytes = new Rfc2898DeriveBytes(password, saltStringBytes, DerivationIterations)) {
                var keyBytes = passwordBytes.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged()) {
                    // With a 256-bit block, PKCS7 adds 1 to 32 bytes, so 10 bytes of data become
                    // 32 bytes of ciphertext and 96 bytes of output.
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
                    using (MemoryStream memoryStream = new MemoryStream()) {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)) {
                            cryptoStream.Write(data, 0, data.Length);
                            // FlushFinalBlock writes the padded last block into memoryStream, so
                            // ToArray must come after it to include that block.
                            cryptoStream.FlushFinalBlock();
                            var cipherTextBytes = saltStringBytes;
                            cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                            cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                            memoryStream.Close();
                            cryptoStream.Close();
                            return cipherTextBytes;
                        }
                    }
                }
            }
        }
        public static string Decrypt(string cipherText, string passPhrase) => ByteConverter.GetString(Decrypt(Convert.FromBase64String(cipherText), ByteConverter.GetBytes(passPhrase)));
        public static byte[] Decrypt(byte[] data, byte[] password) {
            var saltStringBytes = data.Take(Keysize / 8).ToArray();
            var ivStringBytes = data.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            // Everything after the first 64 bytes is ciphertext.
            var cipherTextBytes = data.Skip((Keysize / 8) * 2).Take(data.Length - ((Keysize / 8) * 2)).ToArray();
            using (var passwordBytes = new Rfc2898DeriveBytes(password, saltStringBytes, DerivationIterations)) {
                var keyBytes = passwordBytes.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged()) {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                    using (MemoryStream memoryStream = new MemoryStream(cipherTextBytes)) {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)) {
                            // Plaintext is never longer than its ciphertext, so this size
                            // suffices; the result is trimmed to the count actually read.
                            var plainTextBytes = new byte[cipherTextBytes.Length];
                            var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                            memoryStream.Close();
                            cryptoStream.Close();
                            return plainTextBytes.Take(decryptedByteCount).ToArray();
                        }
                    }
                }
            }
        }

        private static byte[] GenerateRandomEntropy() {
            var randomBytes = new byte[Keysize / 8];
            // Salt and IV each come from here, so each call yields 32 fresh random bytes.
            using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider()) {
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }
    }
}
