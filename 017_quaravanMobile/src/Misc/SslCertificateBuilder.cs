/*
 * Creates a self-signed RSA certificate with BouncyCastle and returns it as PKCS#12 (PFX) bytes.
 * Build is the only entry point. The constructor generates a fresh 2048-bit key pair and a fixed
 * validity window. CreateCertificate then signs a certificate whose issuer equals its subject, and
 * ConvertToPfx packs the certificate and its private key into one store.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace quaravan.Mobile.Misc
{
    class SslCertificateBuilder
    {
        readonly DateTime activationDate;
        readonly DateTime expirationDate;
        readonly SecureRandom random;
        readonly AsymmetricCipherKeyPair subjectKeyPair;

        internal static byte[] Build(string subjectName, string password)
        {
            return new SslCertificateBuilder().CreateCertificate(subjectName, password);
        }

        SslCertificateBuilder()
        {
            // Validity starts at the previous UTC midnight, so a freshly built certificate is
            // already valid for a client whose clock runs up to a day behind.
            activationDate = DateTime.UtcNow.Date.AddDays(-1);
            expirationDate = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            //Generating Random Numbers
            random = new SecureRandom(new CryptoApiRandomGenerator());

            var keyGenerationParameters = new KeyGenerationParameters(random, 2048);

            var keyPairGenerator = new RsaKeyPairGenerator();
            keyPairGenerator.Init(keyGenerationParameters);
            subjectKeyPair = keyPairGenerator.GenerateKeyPair();
        }

        byte[] CreateCertificate(string subjectName, string password)
        {
            var generator = new X509V3CertificateGenerator();
            // The serial is drawn from 1 to Int64.MaxValue, so it is always positive and fits in
            // eight bytes.
            var serialNumber = BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(Int64.MaxValue), random);
            generator.SetSerialNumber(serialNumber);

            //Signature Algorithm
            const string signatureAlgorithm = "SHA256WithRSA";
            generator.SetSignatureAlgorithm(signatureAlgorithm);

            // Issuer and subject are the same name, and the certificate is signed with its own
            // private key below, which makes it self-signed.
            generator.SetIssuerDN(new X509Name(subjectName));
            generator.SetSubjectDN(new X509Name(subjectName));
            generator.SetNotBefore(activationDate);
            generator.SetNotAfter(expirationDate);
            generator.SetPublicKey(subjectKeyPair.Public);
            // Critical BasicConstraints with cA set to true let the certificate serve as its own
            // trust anchor on a client.
            generator.AddExtension(X509Extensions.BasicConstraints.Id, true, new BasicConstraints(true));

            var bouncyCert = generator.Generate(subjectKeyPair.Private, random);
            return ConvertToPfx(bouncyCert, password);
        }

        byte[] ConvertToPfx(Org.BouncyCastle.X509.X509Certificate certificate, string password)
        {
            var store = new Pkcs12Store();
            // Certificate and key share one alias, the subject DN string, and the key entry's
            // chain holds only this certificate.
            var friendlyName = certificate.SubjectDN.ToString();
            var certificateEntry = new X509CertificateEntry(certificate);
            store.SetCertificateEntry(friendlyName, certificateEntry);
            store.SetKeyEntry(friendlyName, new AsymmetricKeyEntry(subjectKeyPair.Private), new[] { certificateEntry });

            using (var stream = new MemoryStream())
            {
                // The password encrypts the PFX. SslCertificate passes an empty string here.
                store.Save(stream, password.ToCharArray(), random);
                return stream.ToArray();
            }
        }
    }
}
