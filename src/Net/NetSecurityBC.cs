/*
 * Performs elliptic-curve Diffie-Hellman on NIST P-256 with BouncyCastle. The constructor
 * generates a fresh key pair and encodes its public point. Initialize combines the private key
 * with the peer's encoded point into a shared secret. That secret's bytes are the key passed to
 * every AESBC Encrypt and Decrypt call. Until Initialize runs, aesbc is null, so encryption and
 * decryption must wait for it.
 */
using System;
using System.Linq;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using GallaVia.Security;

namespace GallaVia.Net
{
    public class NetSecurityBC : NetSecurity
    {
        protected SecureRandom random;
        protected Org.BouncyCastle.Asn1.X9.X9ECParameters curve;
        protected ECDomainParameters domainParams;
        protected ECKeyGenerationParameters keyParams;
        protected ECKeyPairGenerator keyGen;
        protected AsymmetricCipherKeyPair keyPair;
        protected ECPublicKeyParameters publicKeyParams;
        protected byte[] publicKey;
        protected ECPublicKeyParameters otherPublicKeyParams;
        protected ECDHBasicAgreement agreement;
        protected BigInteger sharedSecret;
        protected byte[] sharedSecretBytes;
        protected AESBC aesbc;

        public NetSecurityBC()
        {
            random = new SecureRandom();
            curve = NistNamedCurves.GetByName("P-256");
            domainParams = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H, curve.GetSeed());
            keyParams = new ECKeyGenerationParameters(domainParams, random);

            keyGen = new ECKeyPairGenerator();
            keyGen.Init(keyParams);

            keyPair = keyGen.GenerateKeyPair();
            publicKeyParams = (ECPublicKeyParameters)keyPair.Public;
            publicKey = publicKeyParams.Q.GetEncoded();
        }

        public override bool Initialized => sharedSecretBytes != null;

        /// <summary>
        /// Returns a copy, so callers cannot alter the stored key bytes.
        /// </summary>
        public override byte[] GetPublicKeyCopy() => publicKey.ToArray();
        public override void Initialize(byte[] targetPublicKey)
        {
            // The peer's bytes must decode to a point on this curve, or DecodePoint throws.
            otherPublicKeyParams = new ECPublicKeyParameters("ECDH", curve.Curve.DecodePoint(targetPublicKey), domainParams);
            agreement = new ECDHBasicAgreement();
            agreement.Init(keyPair.Private);
            sharedSecret = agreement.CalculateAgreement(otherPublicKeyParams);
            // Writes the secret as an unsigned big-endian number padded to a fixed width. N for
            // P-256 has 256 bits, so 256 / 8 = 32 bytes, and a secret with leading zero bytes
            // still gives a 32-byte key.
            sharedSecretBytes = BigIntegers.AsUnsignedByteArray(curve.N.BitLength / 8, sharedSecret);

            aesbc = new AESBC();
        }

        public override byte[] Encrypt(ByteList data) => aesbc.Encrypt(data, sharedSecretBytes);
        public override byte[] Encrypt(byte[] data) => aesbc.Encrypt(data, sharedSecretBytes);
        public override byte[] Decrypt(byte[] data) => aesbc.Decrypt(data, sharedSecretBytes);
    }
}
