using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HpDeviceStandIn;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.Terminal;
using quaravan.Core.Hp;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class HpConnectorTests
    {
        private static void Register(IDeviceFactory devices)
        {
            DataBase.RegisterFactories(null, null, null, null, null, null, null, devices, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }

        [Fact]
        public void InstallRegistersTheProductOnTheDeviceAndReadsItsIdentity()
        {
            var config = TestConfigFactory.Register();
            var hpDevice = new HpDevice("127.0.0.1", HpDevice.FreePort(), HpDevice.FreePort(), HpDevice.FreePort());
            hpDevice.Start();
            config.Values["HpOxpPort"] = hpDevice.DiscoveryPort;
            config.Values["IpAddress"] = "127.0.0.1";
            config.Values["HpUsePing"] = 0;
            // The panel button icon the web content ships in etc/hp (under out/); here beside the tests.
            string images = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc", "hp", "images");
            Directory.CreateDirectory(images);
            File.WriteAllBytes(Path.Combine(images, "tallezo_panel.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47 });

            var hp = new Fake<IHp>().Set("LoginType", EHpPanelLoginType.Embedded).Set("AdminPass", "");
            int permissionsAdded = 0;
            hp.On("AddPermission", a => { permissionsAdded++; return null; });
            var oid = new Fake<OID>();
            oid.On("Equals", a => ReferenceEquals(a[0], oid.Object)).On("GetHashCode", a => 1);
            var device = new Fake<IDevice>().Set("Oid", oid.Object).Set("IpAddress", "127.0.0.1").Set("HpOrNull", hp.Object).Object;
            Register(new Fake<IDeviceFactory>().On("FindByOID", a => device).On("FindByIpOrResolvedIp", a => device).Object);
            try
            {
                new HpConnector(device).Install();

                Assert.True(hp.Object.IsConfigured);
                var state = hpDevice.State;
                // The sign-in agent points the panel at this server's credentials page (embedded login)
                // and answers under the device's address as server context.
                var agent = Assert.Single(state.AuthenticationAgents);
                Assert.Equal(hp.Object.AuthenticationGuid, agent.id);
                Assert.Equal("127.0.0.1", agent.serverContextId);
                Assert.EndsWith("/?page=credentials", agent.userPromptTarget.webApplication.uri);
                // Authorization signs in through that agent; statistics and the card reader are registered too.
                Assert.Equal(agent.id, state.Authorization.defaultSignInMethod);
                Assert.Single(state.StatisticsAgents);
                Assert.NotEmpty(state.OwnedAccessories);
                Assert.True(permissionsAdded > 0);
                Assert.Equal(state.SerialNumber, device.SerialNumber);
                Assert.Equal(state.ModelName, device.Model);
                Assert.False(string.IsNullOrEmpty(hp.Object.CopyDefaultBasicOptions));
            }
            finally
            {
                WelcomeScreen.GetInstance(device).Stop();
                UiInactivityTimer.GetInstance(device).Stop();
                hpDevice.Dispose();
            }
        }

        [Fact]
        public void ASignInWithoutATerminalSessionLeavesNoSessionThatRefusesTheNextSignIn()
        {
            TestConfigFactory.Register();
            var sessions = new List<IEbxSession>();
            var device = new Fake<IDevice>().Set("IpAddress", "10.1.2.5").Set("HpOrNull", new Fake<IHp>().Object).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Object;
            SchedulerTests.Register(
                ("ebxSessionFactory", new Fake<IEbxSessionFactory>().On("GetSessionsForUser", a => sessions)
                    .On("CreateHpSingletonSession", a => { var s = new Fake<IEbxSession>().Object; sessions.Add(s); return s; }).Object),
                ("smartOneFactory", new Fake<ISmartOneFactory>().Object));

            // The device's SmartOne has no open session: the sign-in fails and opens no session.
            Assert.Throws<Exception>(() => HpLoginLogout.Login(device, anna, null, HpLoginCaller.CardSelfAssignment));
            Assert.Empty(sessions);
        }

        [Fact]
        public void AScanWhoseTicketTheDeviceCannotStartFailsTheStart()
        {
            var config = TestConfigFactory.Register();
            var hpDevice = new HpDevice("127.0.0.2", HpDevice.FreePort(), HpDevice.FreePort(), HpDevice.FreePort());
            hpDevice.Start();
            config.Values["HpOxpPort"] = hpDevice.DiscoveryPort;
            config.Values["HpUsePing"] = 0;
            var device = new Fake<IDevice>().Set("IpAddress", "127.0.0.2").Set("HpOrNull", new Fake<IHp>().Object).Object;
            Register(new Fake<IDeviceFactory>().On("FindByOID", a => device).Object);
            try
            {
                // Scan options that make no ticket: neither start works, and the panel must hear of it.
                Assert.ThrowsAny<Exception>(() => new HpConnector(device).ScanStart(new Fake<IEbxSession>().Object, HpJobType.SCAN_4_MAIL, "colour"));
            }
            finally
            {
                hpDevice.Dispose();
            }
        }
    }
}
