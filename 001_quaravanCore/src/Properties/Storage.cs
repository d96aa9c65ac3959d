using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace quaravan.Core.Properties
{
    /// <summary>
    /// The TLS server certificate of the popup server and the LDAP proxy. No certificate ships
    /// with the product: a self-signed one is made on this machine at first use and kept for the
    /// life of the process. It is stored as PKCS#12 with SHA-1/3DES, the form Mono reads.
    /// </summary>
    internal static class Storage
    {
        private static readonly object sync = new object();
        private static byte[] cert;
        private static string password;

        internal static byte[] cert_new
        {
            get { Create(); return cert; }
        }

        internal static string CertPassword
        {
            get { Create(); return password; }
        }

        private static void Create()
        {
            lock (sync)
            {
                if (cert != null)
                    return;

                var random = new SecureRandom();
                var keyGenerator = new RsaKeyPairGenerator();
                keyGenerator.Init(new KeyGenerationParameters(random, 2048));
                AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

                var name = new X509Name("CN=" + Environment.MachineName);
                var generator = new X509V3CertificateGenerator();
                generator.SetSerialNumber(BigIntegers.CreateRandomInRange(BigInteger.One, BigInteger.ValueOf(long.MaxValue), random));
                generator.SetIssuerDN(name);
                generator.SetSubjectDN(name);
                generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
                generator.SetPublicKey(keys.Public);
                X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

                Pkcs12Store store = new Pkcs12StoreBuilder().Build();
                var entry = new X509CertificateEntry(certificate);
                store.SetKeyEntry("server", new AsymmetricKeyEntry(keys.Private), new[] { entry });

                byte[] secret = new byte[18];
                random.NextBytes(secret);
                string pass = Convert.ToBase64String(secret);
                using (var stream = new MemoryStream())
                {
                    store.Save(stream, pass.ToCharArray(), random);
                    cert = Pkcs12Utilities.ConvertToDefiniteLength(stream.ToArray(), pass.ToCharArray());
                }
                password = pass;
            }
        }
    }
}
