using System;
using System.Net;
using System.Net.Sockets;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Mobile.Service;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// The phone app's JSON service as the DataManager starts it in Azure mode (plain HTTP), on a
    /// free loopback port; the test calls it as the app does. Users are answered by the factory the
    /// DataManager registers, here in memory.
    /// </summary>
    [Collection("Config")]
    public class MobileServiceTests : IDisposable
    {
        private readonly int port;

        public MobileServiceTests()
        {
            TestConfigFactory.Register();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Config.MobileServicePort = port;

            IUser anna = new Fake<IUser>().Set("Name", "anna").Set("IsActivated", true).Set("AccountingType", UserAccType.Quota)
                .Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Set("Password", "secret").Object)
                .Set("ProjectSettings", new Fake<IProjectSettings>().Object).Object;
            var users = new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", a => "anna".Equals(a[0]) ? anna : null);
            DataBase.RegisterFactories(null, null, null, null, null, null, null, null,
                new Fake<IDomainFactory>().On("GetAll", a => new System.Collections.Generic.List<IDomain>()).Object, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null,
                users.Object, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);

            MobileService.GetInstance().Start();
        }

        public void Dispose()
        {
            MobileService.GetInstance().Stop();
        }

        private string Get(string operation)
        {
            using (var client = new WebClient())
            {
                return client.DownloadString("http://127.0.0.1:" + port + "/MobileService/" + operation);
            }
        }

        [Fact]
        public void Login_RightPasswordAuthenticates_WrongPasswordIsRefused()
        {
            string answer = Get("GetUser?username=anna&password=secret");
            Assert.Contains("\"Authenticated\":true", answer);
            Assert.Contains("\"Username\":\"anna\"", answer);

            Assert.Contains("\"Authenticated\":false", Get("GetUser?username=anna&password=wrong"));
        }
    }
}
