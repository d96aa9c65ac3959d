using System.Security.Cryptography.X509Certificates;
using quaravan.Mobile.Misc;
using Xunit;

namespace Mobile.Tests
{
    public class CertificateTests
    {
        // The secured service makes its own server certificate, keeps it as PFX with an empty
        // password in the configuration and reloads it from there (SslCertificate.CreateCertificate).
        [Fact]
        public void SelfSignedServerCertificateSurvivesTheStoredPfxRoundTrip()
        {
            var built = SslCertificateBuilder.Build("CN=127.0.0.1", "");
            Assert.True(built.HasPrivateKey);
            Assert.Equal("CN=127.0.0.1", built.Subject);

            var stored = built.Export(X509ContentType.Pfx, "");
            var reloaded = new X509Certificate2(stored, "", X509KeyStorageFlags.Exportable);

            Assert.True(reloaded.HasPrivateKey);
            Assert.Equal(built.Thumbprint, reloaded.Thumbprint);
            Assert.True(reloaded.NotAfter > System.DateTime.Now);
        }
    }
}
