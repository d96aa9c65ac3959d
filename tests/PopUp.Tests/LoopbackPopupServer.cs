using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PopUp.Tests
{
    /// <summary>
    /// The test's side of the popup protocol: a TLS listener on a free loopback port that reads one
    /// length-prefixed JSON request per connection, records it and writes back what Answer returns.
    /// </summary>
    public sealed class LoopbackPopupServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly X509Certificate2 certificate;
        private volatile bool running = true;

        public readonly BlockingCollection<JObject> Requests = new BlockingCollection<JObject>();
        public volatile Func<JObject, string> Answer = r => "no_new_data";

        public LoopbackPopupServer()
        {
            certificate = MakeCertificate();
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Waits at most timeoutMs for the next request with the given op; others are skipped.</summary>
        public JObject Next(string op, int timeoutMs = 15000)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                if (Requests.TryTake(out JObject r, 200) && (string)r["op"] == op)
                    return r;
            }
            return null;
        }

        private void Accept()
        {
            while (running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream(), false))
                {
                    client.ReceiveTimeout = client.SendTimeout = 10000;
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    var request = JObject.Parse(new BinaryReader(ssl).ReadString());
                    var answer = Answer(request);
                    Requests.Add(request);
                    new BinaryWriter(ssl).Write(answer);
                    ssl.Flush();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>A throw-away self-signed certificate made with openssl (the client accepts any).</summary>
        private static X509Certificate2 MakeCertificate()
        {
            string dir = Path.Combine(Path.GetTempPath(), "popup-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Run(dir, "req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -days 2 -subj /CN=localhost");
                Run(dir, "pkcs12 -export -inkey k.pem -in c.pem -out c.pfx -passout pass:x -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
                return new X509Certificate2(File.ReadAllBytes(Path.Combine(dir, "c.pfx")), "x");
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void Run(string dir, string args)
        {
            var psi = new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                p.StandardError.ReadToEnd();
                if (!p.WaitForExit(30000) || p.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + args + " failed");
            }
        }

        public void Dispose()
        {
            running = false;
            listener.Stop();
        }
    }
}
