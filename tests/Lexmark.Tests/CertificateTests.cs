using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Lexmark.Misc;
using quaravan.Lexmark.Service;
using Xunit;

namespace Lexmark.Tests
{
    [Collection("Config")]
    public class CertificateTests
    {
        // The secured service (the DataManager's choice outside Azure mode) makes its own server
        // certificate once, keeps it as PFX in the configuration, reloads it from there on every start,
        // offers the public part for download in the web directory, binds it to its port and answers
        // the device over HTTPS with it.
        [Fact]
        public void ServerCertificateIsMadeOnceKeptPublishedAndServedOverHttps()
        {
            TestConfigFactory.Register();
            Config.IpAddress = "127.0.0.1";
            Directory.CreateDirectory(Application.WebDirectory);

            Config.LexmarkSslCertificate = null;
            var first = new SslCertificate().CreateCertificate();
            Assert.Equal("CN=127.0.0.1", first.Subject);
            Assert.True(first.HasPrivateKey);
            Assert.NotNull(Config.LexmarkSslCertificate);
            var again = new SslCertificate().CreateCertificate();
            Assert.Equal(first.Thumbprint, again.Thumbprint);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Config.LexmarkServicePort = port;
            // One service per process (the DataManager starts one of the two): the plain one of
            // other tests is let go first.
            FieldInfo instance = typeof(LexmarkService).GetField("server", BindingFlags.NonPublic | BindingFlags.Static);
            instance.SetValue(null, null);
            LexmarkService service = LexmarkServiceSecured.GetInstance();
            service.Start();
            try
            {
                string pem = File.ReadAllText(Path.Combine(Application.WebDirectory, ApplicationInfo.Product.Name + "-lexmark.cer"));
                var published = new X509Certificate2(System.Convert.FromBase64String(pem.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")));
                Assert.Equal(first.Thumbprint, published.Thumbprint);
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == published.Thumbprint;
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    string answer = client.UploadString("https://127.0.0.1:" + port + "/LexmarkService/LogMessage?type=info&serverIp=&callerClass=App&callerMethod=start&lineNumber=1&serialNr=", "\"hello\"");
                    Assert.Contains("Log sent", answer);
                }
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                service.Stop();
                instance.SetValue(null, null);
            }
        }
    }
}
