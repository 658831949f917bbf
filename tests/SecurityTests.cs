/*
 * Round-trips data through AESBC, the Encryption helpers and Password, checking that the right key
 * or text succeeds and that an altered ciphertext, key or password does not.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using GallaVia.Security;
using Org.BouncyCastle.Crypto;
using Xunit;

namespace GallaVia.Tests
{
    public class SecurityTests
    {
        static readonly byte[] Key = new byte[32];

        [Fact]
        public void AesbcDecryptsWhatItEncrypted()
        {
            var aes = new AESBC();
            byte[] data = Encoding.UTF8.GetBytes("sixteen bytes!!!");
            byte[] first = aes.Encrypt(data, Key);
            // The 16-byte input comes out 32 bytes longer.
            Assert.Equal(16 + 32, first.Length);
            Assert.Equal(data, aes.Decrypt(first, Key));
            // Encrypting the same data twice gives different output.
            Assert.NotEqual(first, aes.Encrypt(data, Key));
            // Flipping one bit of the ciphertext makes Decrypt throw InvalidCipherTextException
            // instead of returning altered data.
            first[31] ^= 16;
            Assert.Throws<InvalidCipherTextException>(() => aes.Decrypt(first, Key));

            var list = new ByteList().Append(7).Append("list");
            // A ByteList encrypts to the same plaintext as its ToArray bytes.
            Assert.Equal(list.ToArray(), aes.Decrypt(aes.Encrypt(list, Key), Key));
        }

#pragma warning disable CS0618
        [Fact]
        public void EncryptionRoundTripsBytesAndStrings()
        {
            byte[] data = { 1, 2, 3, 250 };
            Assert.Equal(data, Encryption.Decrypt(Encryption.Encrypt(data, Key), Key));

            string cipher = Encryption.Encrypt("héllo", "pw");
            Assert.Equal("héllo", Encryption.Decrypt(cipher, "pw"));
            string wrong;
            // A wrong password may either throw or return other text; both count as failing to
            // recover the original.
            try { wrong = Encryption.Decrypt(cipher, "wrong"); }
            catch (CryptographicException) { wrong = null; }
            Assert.NotEqual("héllo", wrong);
        }
#pragma warning restore CS0618

        [Fact]
        public void PasswordMatchesOnlyItsOwnText()
        {
            var password = Password.Hash("open sesame");
            Assert.True(password.Matches("open sesame"));
            Assert.False(password.Matches("open sesamE"));
            // Two hashes of the same text differ.
            Assert.NotEqual(password.ByteHash, Password.Hash("open sesame").ByteHash);

            // StringHash is the stored form; a Password rebuilt from it still matches the text and
            // compares equal with ==.
            var stored = Password.FromStoredHash(password.StringHash);
            Assert.True(stored.Matches("open sesame"));
            Assert.True(stored == password);
        }

        [Fact]
        public void PasswordRulesAreEnforced()
        {
            Assert.Throws<ArgumentNullException>(() => Password.Hash(null));
            Assert.Throws<ArgumentException>(() => Password.Hash(new string('x', Password.MinimumPasswordLength - 1)));

            int minimum = Password.MinimumPasswordLength;
            // A minimum of 5 is rejected and the old value is kept; because the minimum is static,
            // a change would reach every other test.
            Assert.Throws<ArgumentOutOfRangeException>(() => Password.MinimumPasswordLength = 5);
            Assert.Equal(minimum, Password.MinimumPasswordLength);
        }
    }
}
