/*
 * Generates a self-signed RSA certificate and returns it, with its private key, as
 * password-protected PKCS#12 bytes. The static Build entry point constructs a fresh instance,
 * whose constructor creates the random source and a new 2048-bit key pair. CreateCertificate then
 * fills in the certificate fields and signs them with that key, and ConvertToPfx packs the result.
 * Both steps share the key pair and random source held in fields.
 */
using System;
using System.Net.Security;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.X509.Extension;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Asn1;
using System.IO;

namespace quaravan.Lexmark.Misc {
    class SslCertificateBuilder {
        private readonly DateTime activationDate;
        private readonly DateTime expirationDate;
        private readonly SecureRandom random;
        private readonly AsymmetricCipherKeyPair subjectKeyPair;

        /// <summary>
        /// Each call builds a separate instance, so every certificate gets its own newly generated
        /// key pair.
        /// </summary>
        internal static byte[] Build(string subjectName, string password) {
            return new SslCertificateBuilder().CreateCertificate(subjectName, password);
        }

        private SslCertificateBuilder() {
            // Midnight at the start of the previous UTC day, so a peer whose clock runs somewhat
            // behind still sees the certificate as already valid.
            this.activationDate = DateTime.UtcNow.Date.AddDays(-1);
            this.expirationDate = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            this.random = new SecureRandom(new CryptoApiRandomGenerator());
            var keyGenerationParameters = new KeyGenerationParameters(random, 2048);

            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(keyGenerationParameters);
            this.subjectKeyPair = keyPairGenerator.GenerateKeyPair();
        }

        private byte[] CreateCertificate(string subjectName, string password) {
            var certificateGenerator = new X509V3CertificateGenerator();

            // Random serial between 1 and Int64.MaxValue, so it is always positive and fits in a
            // signed 64-bit value.
            var serialNumber =
            BigIntegers.CreateRandomInRange(
                BigInteger.One, BigInteger.ValueOf(Int64.MaxValue), random);
            certificateGenerator.SetSerialNumber(serialNumber);

            certificateGenerator.SetSignatureAlgorithm("SHA256WithRSA");

            // Issuer and subject are the same name, which makes the certificate self-signed;
            // subjectName must parse as an X.500 name such as CN=host.
            certificateGenerator.SetIssuerDN(new X509Name(subjectName));
            certificateGenerator.SetSubjectDN(new X509Name(subjectName));

            certificateGenerator.SetNotBefore(this.activationDate);
            certificateGenerator.SetNotAfter(this.expirationDate);

            certificateGenerator.SetPublicKey(this.subjectKeyPair.Public);

            certificateGenerator.AddExtension(
                X509Extensions.BasicConstraints.Id, true, new BasicConstraints(true));

            var certificate = certificateGenerator.Generate(this.subjectKeyPair.Private, random);
            return ConvertToPfx(certificate, password);
        }

        private byte[] ConvertToPfx(
            Org.BouncyCastle.X509.X509Certificate certificate, string password) {
            var pkcs12Store = new Pkcs12Store();
            var certificateEntry = new X509CertificateEntry(certificate);

            // The subject DN text serves as the alias for both the certificate entry and the key
            // entry, which links the private key to its certificate chain in the store.
            string friendlyName = certificate.SubjectDN.ToString();
            pkcs12Store.SetCertificateEntry(friendlyName, certificateEntry);

            pkcs12Store.SetKeyEntry(friendlyName,
                new AsymmetricKeyEntry(this.subjectKeyPair.Private),
                new[] { certificateEntry });

            using (var stream = new MemoryStream()) {
                // A null password throws NullReferenceException here, after the key and
                // certificate have already been generated.
                pkcs12Store.Save(stream, password.ToCharArray(), this.random);

                return stream.ToArray();
            }
        }
    }
}
