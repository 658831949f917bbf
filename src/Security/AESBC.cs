using System;
using System.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace GallaVia.Security {
    /// <summary>AES encryption in CBC mode using BouncyCastle</summary>
    public class AESBC {
        /// <summary>
        /// 16 bytes matches the 128-bit AES block size, and the same constant decides how many
        /// leading bytes Decrypt treats as the IV.
        /// </summary>
        protected const byte IV_LENGTH = 16;

        protected SecureRandom random;
        protected AesEngine aes;
        protected CbcBlockCipher cipher;
        protected int blockSize;
        /// <summary>
        /// An instance holds a single cipher that every Encrypt and Decrypt call reinitialises, so
        /// calls on one instance must not overlap.
        /// </summary>
        public AESBC() { 
            random = new SecureRandom();
            aes = new AesEngine();
            cipher = new CbcBlockCipher(aes);
            // For AES in CBC mode this is 16, the unit used for padding and for the block loops
            // below.
            blockSize = cipher.GetBlockSize();
        }

        /// <summary>Encrypt the provided data with AES from BouncyCastle, adding padding and prepending the IV</summary>
        /// <param name="data">The data to encrypt</param>
        /// <param name="password">The password to encrypt with</param>
        /// <returns>The encrypted data</returns>
        public virtual byte[] Encrypt(ByteList data, byte[] password) => EncryptPaddedData(AddPadding(data, blockSize), password);
        /// <summary>Encrypt the provided data with AES from BouncyCastle, adding padding and prepending the IV</summary>
        /// <param name="data">The data to encrypt</param>
        /// <param name="password">The password to encrypt with</param>
        /// <returns>The encrypted data</returns>
        public virtual byte[] Encrypt(byte[] data, byte[] password) => EncryptPaddedData(AddPadding(data, blockSize), password);
        /// <summary>Encypt the provided padded data with AES from BouncyCastle, adding the IV</summary>
        /// <param name="paddedData">The data to encrypt, already padded</param>
        /// <param name="password">The password to encrypt with</param>
        /// <returns>The encrypted data</returns>
        protected virtual byte[] EncryptPaddedData(byte[] paddedData, byte[] password) {
            // A fresh random IV on every call makes the same data and key encrypt to different
            // outputs.
            byte[] iv = GetNewIV();
            
            // The password bytes are used directly as the AES key, with no derivation step, so
            // they must be 16, 24 or 32 bytes long or the cipher will reject the key.
            ParametersWithIV pwiv = new ParametersWithIV(new KeyParameter(password), iv);
            // Init restarts the CBC chain from this IV, so no state from an earlier call carries
            // over.
            cipher.Init(true, pwiv);

            // The output is the IV followed by the ciphertext. Example: 20 data bytes pad to 32
            // bytes, so the output is 16 + 32 = 48 bytes.
            byte[] encrypted = new byte[iv.Length + paddedData.Length];
            Array.Copy(iv, encrypted, iv.Length);
            // Padding makes the length an exact multiple of the block size, so each step hands the
            // cipher one whole block.
            for (int i = 0; i < paddedData.Length; i += blockSize) //encrypt and write block by block
                if (cipher.ProcessBlock(paddedData, i, encrypted, i + iv.Length) != blockSize) //handover one padded data input block
                    throw new Exception("Unexpected output size");
            
            return encrypted;
        }
        /// <summary>Get a new IV for a given operation (16 raw bytes long)</summary>
        /// <returns>New IV</returns>
        protected virtual byte[] GetNewIV() {
            // The IV length is fixed by IV_LENGTH rather than taken from the cipher, so the two
            // must stay equal.
            byte[] iv = new byte[IV_LENGTH];
            random.NextBytes(iv);
            return iv;
        }
        /// <summary>Pad data to a padded data array of proper length</summary>
        /// <param name="data">The data to add padding to</param>
        /// <param name="blockSize">The block size for the data encryption</param>
        /// <returns>The padded data</returns>
        protected virtual byte[] AddPadding(ByteList data, int blockSize) {
            // Every input gets between 1 and blockSize padding bytes, so RemovePadding can always
            // read the count from the last byte.
            int padSize = GetPaddingLength(data.Count, blockSize);
            byte[] paddedData = new byte[data.Count + padSize];

            for (int i = 0; i < data.Count; i++)
                paddedData[i] = data[i];
            // Each padding byte holds the padding length, for example four bytes of value 4.
            for (int i = data.Count; i < paddedData.Length; i++) //fill rest of array with padding data
                paddedData[i] = (byte)padSize;

            return paddedData;
        }
        /// <summary>Pad data to a padded data array of proper length</summary>
        /// <param name="data">The data to add padding to</param>
        /// <param name="blockSize">The block size for the data encryption</param>
        /// <returns>The padded data</returns>
        protected virtual byte[] AddPadding(byte[] data, int blockSize) {
            // This matches the list overload: the pad length comes from the data length, never
            // zero.
            int padSize = GetPaddingLength(data.Length, blockSize);
            byte[] paddedData = new byte[data.Length + padSize];

            Array.Copy(data, paddedData, data.Length);
            for (int i = data.Length; i < paddedData.Length; i++) //fill rest of array with padding data
                paddedData[i] = (byte)padSize;

            return paddedData;
        }
        /// <summary>Returns the length of the padding for data of the given length</summary>
        /// <param name="dataLength">The actual length of the data</param>
        /// <param name="blockSize">The block size used for encryption</param>
        /// <returns>The length of the padding between 1 and blocksize</returns>
        protected virtual int GetPaddingLength(int dataLength, int blockSize) {
            // Example with a block size of 16: a length of 20 gives 20 % 16 = 4 and so 12 padding
            // bytes, while a length of 32 gives a remainder of 0 and so a full block of 16.
            int padSize = (blockSize - (dataLength % blockSize)); // pad always, even if already as expected - so we can always remove it
            if (padSize == 0) padSize = blockSize;
            return padSize;
        }

        /// <summary>Decrypt the given data using the given password</summary>
        /// <param name="data">The data to be decrypted</param>
        /// <param name="password">The password used for encryption</param>
        /// <returns>The descrypted data</returns>
        public virtual byte[] Decrypt(byte[] data, byte[] password) {
            // The first 16 bytes are the IV that EncryptPaddedData placed in front of the
            // ciphertext.
            byte[] iv = GetIV(data);
            ParametersWithIV pwiv = new ParametersWithIV(new KeyParameter(password), iv);
            // This must use the same key bytes that were used for encryption, or the last byte
            // read as the pad count is meaningless.
            cipher.Init(false, pwiv);

            // The input must be the IV plus whole blocks. Example: 48 input bytes leave 32 bytes,
            // which is two blocks.
            byte[] decrypted = new byte[data.Length - iv.Length];
            for (int i = 0; i < data.Length - iv.Length; i += blockSize) //decrypt and write block by block
                if (cipher.ProcessBlock(data, i + iv.Length, decrypted, i) != blockSize) // Handover one encrypted block, get block length after processing
                    throw new Exception("Unexpected output size");
            
            return RemovePadding(decrypted);
        }
        private static byte[] GetIV(byte[] data) {
            byte[] iv = new byte[IV_LENGTH];
            Array.Copy(data, iv, iv.Length);
            return iv;
        }
        /// <summary>Remves the padding from decrypted data and converts it to a normal byte array</summary>
        /// <param name="decrypted">The decrypted data to remove the padding from</param>
        protected virtual byte[] RemovePadding(byte[] decrypted) {
            // The last byte is taken as the pad count written by AddPadding, and that many bytes
            // are dropped from the end. A count or pad byte that AddPadding cannot have written,
            // as a wrong key or changed data gives, throws InvalidCipherTextException.
            byte padSize = decrypted.Length > 0 ? decrypted[decrypted.Length - 1] : (byte)0;
            if (padSize == 0 || padSize > blockSize || decrypted.Skip(decrypted.Length - padSize).Any(b => b != padSize))
                throw new InvalidCipherTextException("Pad block corrupted");
            byte[] rawDecrypted = new byte[decrypted.Length - padSize];
            Array.Copy(decrypted, rawDecrypted, rawDecrypted.Length);
            return rawDecrypted;
        }
    }
}
