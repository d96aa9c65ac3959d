using System.IO;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Mobile.Misc;
using Xunit;

namespace Mobile.Tests
{
    [Collection("Config")]
    public class CertificateTests
    {
        // The secured service makes its own server certificate once, keeps it as PFX in the
        // configuration, reloads it from there on every start and offers the public part for download
        // in the web directory.
        [Fact]
        public void ServerCertificateIsMadeOnceKeptInTheConfigurationAndPublished()
        {
            TestConfigFactory.Register();
            Config.IpAddress = "127.0.0.1";
            Directory.CreateDirectory(Application.WebDirectory);

            var first = new SslCertificate().CreateCertificate();
            Assert.Equal("CN=127.0.0.1", first.Subject);
            Assert.True(first.HasPrivateKey);
            Assert.NotNull(Config.MobileSslCertificate);

            var again = new SslCertificate().CreateCertificate();
            Assert.Equal(first.Thumbprint, again.Thumbprint);
            Assert.Contains("BEGIN CERTIFICATE", File.ReadAllText(Path.Combine(Application.WebDirectory, ApplicationInfo.Product.Name + "-mobile.cer")));
        }
    }
}
