using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using Newtonsoft.Json.Linq;
using quaravan.Core.Popup;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class PopupServerTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void ThePopupServerAnswersATextRequestOverItsTlsSocket()
        {
            TestConfigFactory config = TestConfigFactory.Register();
            int port = FreePort();
            config.Values["PopUpPort"] = port;
            PopupServerTcp server = PopupServerTcp.GetInstance();
            server.Start();
            try
            {
                JObject answer = null;
                for (int attempt = 0; attempt < 50 && answer == null; attempt++)
                {
                    try
                    {
                        using (var client = new TcpClient())
                        {
                            client.Connect(IPAddress.Loopback, port);
                            client.ReceiveTimeout = client.SendTimeout = 10000;
                            // The pop-up client accepts the server's own certificate.
                            using (var ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => true))
                            {
                                ssl.AuthenticateAsClient("localhost", null, SslProtocols.Tls12, false);
                                new BinaryWriter(ssl).Write(new JObject { { "op", "text_request" }, { "lang", "en" } }.ToString());
                                answer = JObject.Parse(new BinaryReader(ssl).ReadString());
                            }
                        }
                    }
                    catch (SocketException)
                    {
                        System.Threading.Thread.Sleep(100); // the listener thread is not up yet
                    }
                }
                Assert.NotNull(answer);
                Assert.False(string.IsNullOrEmpty((string)answer["popup.gui.popup.controls.btn_submit"]));
                Assert.NotEqual("popup.gui.popup.controls.btn_submit", (string)answer["popup.gui.popup.controls.btn_submit"]);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
