using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using OXPd.Domain.ServiceDiscovery;
using OXPd.Helpers;
using Xunit;

namespace OXPd.Tests
{
    public class IppProxyTests
    {
        // Mono loads the PKCS#12 without its private key when a part of the RSA key has a leading
        // zero byte (about one key in fifty), so a new key is made until the certificate has it.
        static X509Certificate2 SelfSigned()
        {
            while (true)
            {
                RSA rsa = RSA.Create();
                rsa.KeySize = 2048;
                var builder = new Mono.Security.X509.X509CertificateBuilder(3)
                {
                    SerialNumber = new byte[] { 1, 2, 3, 4 },
                    IssuerName = "CN=127.0.0.1",
                    SubjectName = "CN=127.0.0.1",
                    NotBefore = DateTime.UtcNow.AddDays(-1),
                    NotAfter = DateTime.UtcNow.AddDays(1),
                    SubjectPublicKey = rsa,
                };
                byte[] der = builder.Sign(rsa);
                var p12 = new Mono.Security.X509.PKCS12 { Password = "test" };
                p12.AddCertificate(new Mono.Security.X509.X509Certificate(der));
                p12.AddPkcs8ShroudedKeyBag(rsa);
                var certificate = new X509Certificate2(p12.GetBytes(), "test");
                if (certificate.HasPrivateKey)
                    return certificate;
            }
        }

        static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return line.ToString();
        }

        // One HTTPS request on loopback: reads the posted IPP message (chunked, as IppProxy
        // sends it) and answers with the given IPP bytes.
        static async Task<byte[]> ServeOnce(TcpListener listener, X509Certificate2 certificate, byte[] answer)
        {
            using (TcpClient client = await listener.AcceptTcpClientAsync())
            using (var tls = new SslStream(client.GetStream()))
            {
                tls.ReadTimeout = 20000;
                tls.AuthenticateAsServer(certificate);
                bool chunked = false;
                int length = 0;
                for (string header = ReadLine(tls); header.Length > 0; header = ReadLine(tls))
                {
                    if (header.StartsWith("Transfer-Encoding:", StringComparison.OrdinalIgnoreCase) && header.Contains("chunked")) chunked = true;
                    if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header.Substring(15).Trim());
                }
                var body = new MemoryStream();
                for (int size = chunked ? Convert.ToInt32(ReadLine(tls).Split(';')[0], 16) : length; size > 0;
                     size = chunked ? Convert.ToInt32(ReadLine(tls).Split(';')[0], 16) : 0)
                {
                    byte[] buffer = new byte[size];
                    for (int read = 0; read < size; read += tls.Read(buffer, read, size - read)) { }
                    body.Write(buffer, 0, size);
                    if (chunked) ReadLine(tls);
                }
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/ipp\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
                tls.Write(head, 0, head.Length);
                tls.Write(answer, 0, answer.Length);
                tls.Flush();
                return body.ToArray();
            }
        }

        // Print-URI at the device: the release page's long cookie travels as one attribute of
        // up to four 1023-character values, the panel's context id after it; the device's
        // answer gives the job id and uuid.
        [Fact]
        public async Task PrintUriSendsTheCookieInPiecesAndReadsTheJobFromTheAnswer()
        {
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => true;
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var tree = new OXPdDiscoveryTree();
                tree.features.Add(new DiscoveredFeature { resourceType = "pwg:hpIPPPrint", revision = "http://www.pwg.org/ipp/2.0", resourceUri = ":" + port + "/ipp/print" });
                IIppProxy proxy = new IppProxyFactory().CreateProxy(tree, "127.0.0.1", "secret");

                var job = new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_JOB);
                job.AddAttribute(IppConstants.IppTag.IPP_TAG_INTEGER, "job-id", 42);
                job.AddAttribute(IppConstants.IppTag.IPP_TAG_URI, "job-uuid", "urn:uuid:6a1f0c2e-0000-4000-8000-000000000042");
                var answer = new List<byte> { 2, 0, 0, 0, 0, 0, 0, 1 };
                answer.AddRange(new IppAttributeGroup(IppConstants.IppTag.IPP_TAG_OPERATION).GetBytes());
                answer.AddRange(job.GetBytes());
                answer.Add(0x03);
                Task<byte[]> served = ServeOnce(listener, SelfSigned(), answer.ToArray());

                string cookie = new string('c', 2500);
                Task<IppResponse> printing = Task.Run(() => proxy.PrintURI("http://127.0.0.1/doc.pdf", "", "", cookie, "ui-7", 2, true, "monochrome"));

                // The proxy waits without limit; the test does not.
                Assert.Same(printing, await Task.WhenAny(printing, Task.Delay(30000)));
                IppResponse response = printing.Result;
                Assert.Same(served, await Task.WhenAny(served, Task.Delay(10000)));
                IppResponse sent = new IppResponse(served.Result);
                Assert.Equal((short)IppConstants.IppOperation.IPP_PRINT_URI, (short)sent.StatusCode);
                List<IIppAttribute> operation = sent.AttributeGroups[0].Attributes.ToList();
                int first = operation.FindIndex(a => a.GetName() == IppConstants.AttributeNamePrintUriCookie);
                Assert.Equal(new[] { 1023, 1023, 454 }, operation.Skip(first).Take(3).Select(a => ((string)a.GetValue()).Length).ToArray());
                Assert.Equal(new string[] { null, null }, operation.Skip(first + 1).Take(2).Select(a => a.GetName()).ToArray());
                Assert.Equal(IppConstants.AttributeNamePriorityPrintAuthCookie, operation[first + 3].GetName());
                Assert.Equal("ui-7", operation[first + 3].GetValue());
                Dictionary<string, object> jobSent = sent.AttributeGroups[1].Attributes.ToDictionary(a => a.GetName(), a => a.GetValue());
                Assert.Equal(2, jobSent["copies"]);
                Assert.Equal("two-sided-long-edge", jobSent["sides"]);
                Assert.Equal("monochrome", jobSent["print-color-mode"]);

                Assert.Equal(IppConstants.IppStatus.IPP_OK, response.StatusCode);
                Assert.Equal(42, response.GetJobId());
                Assert.Equal("urn:uuid:6a1f0c2e-0000-4000-8000-000000000042", response.GetJobUUID());
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
