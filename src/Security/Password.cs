using GallaVia.Security;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GallaVia.Security {
    /// <summary>Password Hashing Class</summary>
    public class Password : IEquatable<Password>, IByteListAppendable {
        private byte[] salt;
        private byte[] hash;
        /// <summary>
        /// The stored format is 16 salt bytes followed by 20 hash bytes, 36 bytes in total;
        /// FromStoredHash splits at offset 16.
        /// </summary>
        private const int saltSize = 16;
        /// <summary>
        /// 20 bytes is the full SHA-1 output size used by Rfc2898DeriveBytes by default.
        /// </summary>
        private const int hashSize = 20;
        /// <summary>
        /// This is a static value, so changing it affects every later call to Hash in the process.
        /// It is checked only when hashing, never in Matches or FromStoredHash.
        /// </summary>
        private static int minimumPasswordLength = 8;

        /// <summary>Byte representation of the password in storable format (salt followed by hash)</summary>
        public byte[] ByteHash { get; protected set; }
        /// <summary>String representation of the password in storable format (base64 encoded)</summary>
        public string StringHash { get { return Convert.ToBase64String(ByteHash); } set { ByteHash = Convert.FromBase64String(value); } }
        /// <summary>Minimum required password length, values below 6 are not allowed for your own safety</summary>
        public static int MinimumPasswordLength {
            get { return minimumPasswordLength; }
            set {
                // Values below 6 throw, and the current minimum is left unchanged.
                if (value >= 6)
                    minimumPasswordLength = value;
                else
                    throw new ArgumentOutOfRangeException("Passwords with Length less than 6 are not allowed for your own security.");
            }
        }
        /// <summary>Private contructor, use any of the static methods for creation (for verification, re-hashing, creation)</summary>
        private Password() { }

        /// <summary>Create an already existing and stored as Hash, meaning the value can only be verified and logged in but not re-hashed (but logged in)</summary>
        /// <param name="storedStringHash">The stored password in base64</param>
        /// <returns>A fully initialized password object</returns>
        public static Password FromStoredHash(string storedStringHash) {
            // A stored string that is not valid base64 throws a FormatException from the
            // StringHash setter.
            if (storedStringHash == null) throw new ArgumentNullException("storedStringHash");
            
            Password password = new Password() { StringHash = storedStringHash };
            // The stored bytes are split only by offset; no length check is made, so a short input
            // gives a short salt or an empty hash.
            password.salt = GetSalt(password.ByteHash);
            password.hash = GetHash(password.ByteHash);
            return password;
        }
        /// <summary>Create an already existing and stored as Hash, meaning the value can only be verified and logged in but not re-hashed (but logged in)</summary>
        /// <param name="storedByteHash">The byte representation of the stored hash</param>
        /// <returns>A fully initialized password object</returns>
        public static Password FromStoredHash(byte[] storedByteHash) {
            if (storedByteHash == null) throw new ArgumentNullException("storedByteHash");
            
            // The array is kept as given, not copied, so later changes by the caller show through
            // ByteHash.
            Password password = new Password() { ByteHash = storedByteHash };
            password.salt = GetSalt(password.ByteHash);
            password.hash = GetHash(password.ByteHash);
            return password;
        }
        /// <summary>Create an already existing and stored as Hash, meaning the value can only be verified and logged in but not re-hashed (but logged in)</summary>
        /// <param name="ba">The byte array holding the stored hash</param>
        /// <returns>A fully initialized password object</returns>
        public static Password FromStoredHash(ByteArray ba) => FromStoredHash(ba.GetBytes(saltSize + hashSize));
        /// <summary>Hashes the input password and stores the salt in <see cref="salt"/> and the hash in <see cref="hash"/></summary>
        /// <param name="password">Password to Hash</param>
        /// <exception cref="ArgumentNullException">If Password is null</exception>
        /// <exception cref="ArgumentException">If password does not match the minimum length</exception>
        public static Password Hash(string password) {
            if (password == null) throw new ArgumentNullException("password");
            // The length counts UTF-16 characters, not bytes.
            if (password.Length < MinimumPasswordLength) throw new ArgumentException(string.Format("Password Length must be at least {0}", MinimumPasswordLength), "password");
            var salt = CreateSalt();
            // The salt is random, so hashing the same password twice gives different ByteHash
            // values.
            var hash = GetHash(password, salt);
            // The salt comes first and then the hash, the order that GetSalt and GetHash split on.
            return new Password { salt = salt, hash = hash, ByteHash = ByteConverter.Merge(salt, hash) };
        }
        /// <summary>Hashes the input password and stores the salt in <see cref="salt"/> and the hash in <see cref="hash"/></summary>
        /// <param name="password">Password to Hash</param>
        /// <param name="salt">Salt to use - recommend creation with <see cref="CreateSalt"/></param>
        /// <exception cref="ArgumentNullException">If Password is null</exception>
        /// <exception cref="ArgumentException">If password does not match the minimum length</exception>
        public static Password Hash(string password, byte[] salt) {
            if (password == null) throw new ArgumentNullException("password");
            if (password.Length < MinimumPasswordLength) throw new ArgumentException(string.Format("Password Length must be at least {0}", MinimumPasswordLength), "password");
            // The supplied salt is used at whatever length it has. A length other than 16 produces
            // a ByteHash that FromStoredHash would split at the wrong place.
            var hash = GetHash(password, salt);
            return new Password { salt = salt, hash = hash, ByteHash = ByteConverter.Merge(salt, hash) };
        }

        /// <summary>Verify if the current password or this password objects hash are equal to another one</summary>
        /// <param name="password">Password to check</param>
        public bool Matches(string password) => hash.SequenceEqual(GetHash(password, salt));
        /// <summary>Verify if a password obejct is equal to the current one (checks if the hashes are equal)</summary>
        /// <param name="password">Password to check</param>
        public bool Matches(Password password) => password != null && hash.SequenceEqual(password.hash);

        /// <summary>Create a new (random) salt to use for Passwords.<see cref="RNGCryptoServiceProvider"/></summary>
        public static byte[] CreateSalt() {
            var buffer = new byte[saltSize];
            // The random generator is created and disposed on each call; the 16-byte result
            // becomes the first part of ByteHash.
            using (var rng = new RNGCryptoServiceProvider()) {
                rng.GetBytes(buffer);
            }
            return buffer;
        }
        /// <summary>
        /// This reads 16 bytes from the ByteArray; its position handling belongs to ByteArray.
        /// </summary>
        public static byte[] GetSalt(ByteArray ba) => ba.GetByteArray(saltSize);
        /// <summary>Gets a Hash with the provided salt of the given password. Default options 1000 iterations of <see cref="Rfc2898DeriveBytes"/> with SHA1</summary>
        /// <param name="password">Password to hash</param>
        /// <param name="salt">Salt to use - recommend creation with <see cref="CreateSalt"/></param>
        /// <returns>The hash of the given password and salt</returns>
        private static byte[] GetHash(string password, byte[] salt) {
            // 1000 iterations with the default SHA-1 are part of the stored format. Matches
            // recomputes with these same settings, so changing them makes every stored password
            // fail to match. Matches(Password) and Equals compare only the hash part, so two
            // objects with different salts are equal only if their hashes happen to coincide.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 1000)) {
                return pbkdf2.GetBytes(hashSize);
            }
        }
        /// <summary>Get the salt with which this password object has hashed its original value</summary>
        /// <returns>The salt</returns>
        public byte[] GetSalt() => salt;

        /// <summary>
        /// The first 16 bytes of the stored form are the salt.
        /// </summary>
        private static byte[] GetSalt(byte[] fullHash) => fullHash.Take(saltSize).ToArray();
        /// <summary>
        /// Everything after the first 16 bytes is treated as the hash, whatever its length.
        /// </summary>
        private static byte[] GetHash(byte[] fullHash) => fullHash.Skip(saltSize).ToArray();

        #region Boilerplate
        public override bool Equals(object obj) => Equals(obj as Password);
        /// <summary>
        /// Equality uses only the hash bytes, the same data GetHashCode uses, which keeps the two
        /// consistent.
        /// </summary>
        public bool Equals(Password other) => other != null && hash.SequenceEqual(other.hash);
        public override int GetHashCode() {
            // The multiply and add overflow silently in the default unchecked context, so the
            // result wraps instead of throwing.
            int hashCode = -630358487;
            for (int i = 0; i < hash.Length; i++)
                hashCode = hashCode * -1521134295 + hash[i];
            return hashCode;
        }
        public ByteList AppendBytes(ByteList bl) => bl.Append(this.ByteHash);
        /// <summary>
        /// The `is null` checks avoid calling this overloaded operator again, which would recurse.
        /// </summary>
        public static bool operator ==(Password left, Password right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(Password left, Password right) => !(left == right);
        #endregion
    }
}
