using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using Newtonsoft.Json.Linq;
using quaravan.Core.DB;
using quaravan.Core.Popup;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class PopupServerTests : IClassFixture<PopupServerTests.Server>
    {
        /// <summary>The popup server on a free loopback port, once for the class.</summary>
        public sealed class Server : IDisposable
        {
            internal readonly int Port = PrinterManagerRequestTests.FreePort();

            public Server()
            {
                TestConfigFactory.Register().Values["PopUpPort"] = Port;
                PopupServerTcp.GetInstance().Start();
                // The listener's thread reads the port late: wait until it accepts.
                for (int attempt = 0; ; attempt++)
                {
                    try { using (new TcpClient("127.0.0.1", Port)) break; }
                    catch (SocketException) when (attempt < 300) { System.Threading.Thread.Sleep(100); }
                }
            }

            public void Dispose() => PopupServerTcp.GetInstance().Stop();
        }

        private readonly int port;

        public PopupServerTests(Server server)
        {
            port = server.Port;
        }

        /// <summary>One request as the popup client sends it; the raw answer.</summary>
        private string Ask(JObject request)
        {
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, port);
                client.ReceiveTimeout = client.SendTimeout = 10000;
                // The pop-up client accepts the server's own certificate.
                using (var ssl = new SslStream(client.GetStream(), false, (s, c, ch, e) => true))
                {
                    ssl.AuthenticateAsClient("localhost", null, SslProtocols.Tls12, false);
                    new BinaryWriter(ssl).Write(request.ToString());
                    return new BinaryReader(ssl).ReadString();
                }
            }
        }

        [Fact]
        public void ThePopupServerAnswersATextRequestOverItsTlsSocket()
        {
            TestConfigFactory.Register();
            JObject answer = JObject.Parse(Ask(new JObject { { "op", "text_request" }, { "lang", "en" } }));
            Assert.False(string.IsNullOrEmpty((string)answer["popup.gui.popup.controls.btn_submit"]));
            Assert.NotEqual("popup.gui.popup.controls.btn_submit", (string)answer["popup.gui.popup.controls.btn_submit"]);
        }

        [Fact]
        public void AnAnsweredJobGetsItsProjectAndPrivateFlagAndAWrongPasswordIsRefused()
        {
            TestConfigFactory.Register();
            var project = new Fake<IProject>().Set("Name", "Bridge").Object;
            var job = new Fake<IJob>().Set("JobId", "J5").Set("PopupType", PopupType.Project).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", true)
                .Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Set("Password", "secret").Object).Object;
            SchedulerTests.Register(
                ("oidFactory", new Fake<OIDFactory>().On("Parse", a => new Fake<OID>().Object).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => (string)a[0] == "J5" ? job : null).Object),
                ("projectFactory", new Fake<IProjectFactory>().On("FindByOID", a => project).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => (string)a[0] == "anna" ? anna : null).Object));

            // The user picks a project and sub-project and marks the team print private.
            Assert.Equal("ok", Ask(new JObject { { "op", "job_answer" }, { "job_id", "J5" }, { "project_id", "5f0000000000000000000009" },
                { "subproject", "Pillars" }, { "chk_teamprint_private", true } }));
            Assert.Equal("Bridge", job.ProjectName);
            Assert.Equal("Pillars", job.SubprojectName);
            Assert.True(job.TeamprintPrivate);
            Assert.Equal(PopupType.Done, job.PopupType);

            // Naming another user with a wrong password leaves the job alone.
            job.PopupType = PopupType.Project;
            string refused = Ask(new JObject { { "op", "job_answer" }, { "job_id", "J5" }, { "username", "anna" }, { "password", "guess" } });
            Assert.StartsWith("error:", refused);
            Assert.Equal(PopupType.Project, job.PopupType);
        }
    }
}
