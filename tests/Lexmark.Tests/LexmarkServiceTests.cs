using System;
using System.Net;
using System.Net.Sockets;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.DB.Device;
using quaravan.Core.Util.Checker;
using quaravan.Lexmark.Service;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Lexmark.Tests
{
    /// <summary>
    /// The device app's JSON service as the DataManager starts it (plain HTTP), on a free loopback
    /// port; the test posts as the app on the device at 127.0.0.1 does. Devices, users and sessions
    /// are answered by the factories the DataManager registers, here in memory.
    /// </summary>
    [Collection("Config")]
    public class LexmarkServiceTests : IDisposable
    {
        private readonly int port;

        public LexmarkServiceTests()
        {
            TestConfigFactory.Register();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Config.LexmarkServicePort = port;

            // A device the administrator gave a licence: the tests begin behind the licence check.
            var deviceFake = new Fake<IDevice>().Set("UniqueIdentifier", "127.0.0.1").Set("License", true).Set("Oid", new Fake<OID>().Object)
                .Set("EsfOrNull", new Fake<IEsf>().Object);
            deviceFake.On("IsLicensedOrTrial", a => Installation.LicenseMode == Installation.Mode.Trial || deviceFake.Object.License);
            IDevice device = deviceFake.Object;
            IUser anna = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", true).Set("AccountingType", UserAccType.Quota)
                .Set("Quota", new QuotaChecker.Quota()).Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Object)
                .Set("Ewb", new Fake<IUserEwbSettings>().Object).Set("ProjectSettings", new Fake<IProjectSettings>().Object).Object;

            var devices = new Fake<IDeviceFactory>().On("FindByIpOrResolvedIp", a => (string)a[0] == "127.0.0.1" ? device : null);
            var users = new Fake<IUserFactory>().On("FindByCardNumber", a => (string)a[0] == "4711" ? anna : null);
            var cards = new Fake<ICardProfileFactory>().On("PrepareDefaultCardID", a => a[1]);
            var permissions = new Fake<IPermissionFactory>()
                .On("CheckUserEsfPermission", a => PermissionCheckerResult.OK)
                .On("HasUserEsfPermission", a => true);
            var sessions = new Fake<IEbxSessionFactory>().On("GetOrCreateSession", a => new Fake<IEbxSession>().Object);
            // No domains are configured.
            var domains = new Fake<IDomainFactory>().On("GetAll", a => new System.Collections.Generic.List<IDomain>());
            DataBase.RegisterFactories(null, null, cards.Object, null, null, null,
                new Fake<IDepartmentFactory>().Object, devices.Object, domains.Object, sessions.Object, null,
                null, null, null, null, null, permissions.Object, new Fake<IProjectFactory>().Object, null, null, null, null, null, null,
                users.Object, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null);

            LexmarkService.GetInstance().Start();
        }

        public void Dispose()
        {
            LexmarkService.GetInstance().Stop();
        }

        private string Post(string operation, string body)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return client.UploadString("http://127.0.0.1:" + port + "/LexmarkService/" + operation, body);
            }
        }

        [Fact]
        public void CardLogin_AuthenticatesTheCardsUser_UnknownCardIsRefused()
        {
            string answer = Post("GetUser?type=card&credentials1=4711&credentials2=", "\"SN-1\"");
            Assert.Contains("\"Authenticated\":true", answer);
            Assert.Contains("\"Username\":\"anna\"", answer);

            answer = Post("GetUser?type=card&credentials1=9999&credentials2=", "\"SN-1\"");
            Assert.Contains("\"Authenticated\":false", answer);
            Assert.Contains("\"Reason\":\"user_not_found\"", answer);
        }
    }
}
