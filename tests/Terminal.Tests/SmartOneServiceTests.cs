using System;
using System.Diagnostics;
using System.Threading;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Terminal.Communication;
using quaravan.ToolBox.Misc;
using Xunit;
using Reader = SmartOneReader.SmartOneReader;

namespace Terminal.Tests
{
    [Collection("Config")]
    public class SmartOneServiceTests
    {
        private static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20)) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void ReaderLogsInAndTheSessionOfARefusedCardIsEnded()
        {
            TestConfigFactory.Register();
            using (Reader reader = new Reader("scanner-1", "secret"))
            {
                ISmartOne smartOne = new Fake<ISmartOne>().Set("IpAddress", "127.0.0.1").Set("Port", reader.Port)
                    .Set("RestApiUser", "scanner-1").Set("RestApiPassword", "secret").Set("Description", "reader")
                    .Set("IsActivated", true).Set("License", true).Set("TargetDevice", new Fake<OID>().Object).Object;
                ITerminalSession session = null;
                IDevice device = new Fake<IDevice>().Set("IpAddress", "127.0.0.1")
                    .Set("HpOrNull", new Fake<IHp>().Set("LastPage", HpPage.MESSAGE).Object).Object;
                // The card belongs to a user who has been deactivated.
                IUser blocked = new Fake<IUser>().Set("Name", "eve").Set("IsActivated", false).Object;

                TerminalServerFixture.Set("SmartOneFactory", new Fake<ISmartOneFactory>().On("FindByIp", a => smartOne).Object);
                TerminalServerFixture.Set("TerminalSessionFactory", new Fake<ITerminalSessionFactory>()
                    .On("FindSessionBySmartOne", a => session)
                    .On("Create", a => session = new Fake<ITerminalSession>()
                        .Alias("AccessTokenRefreshed", "AccessTokenNoRefresh").Alias("SessionTokenRefreshed", "SessionTokenNoRefresh").Object).Object);
                TerminalServerFixture.Set("DeviceFactory", new Fake<IDeviceFactory>().On("FindByOID", a => device).Object);
                TerminalServerFixture.Set("CardProfileFactory", new Fake<ICardProfileFactory>().On("PrepareDefaultCardID", a => a[1]).Object);
                TerminalServerFixture.Set("UserFactory", new Fake<IUserFactory>().On("FindByCardNumber", a => (string)a[0] == "0815" ? blocked : null).Object);

                reader.InsertCard("0815", 700);
                SmartOneService.GetInstance().StartSmartOneThread(smartOne);
                try
                {
                    Assert.True(WaitFor(() => reader.EndedSessions.Count > 0), SmartOneService.GetSmartOneStatus("127.0.0.1").CurrentAction);
                    Assert.True(reader.LoggedIn);
                    Assert.Equal("0815", (string)reader.EndedSessions[0]["card_id"]);
                    Assert.Equal(0, (int)reader.EndedSessions[0]["amount_booked"]);
                    Assert.Equal(700, (int)reader.EndedSessions[0]["balance"]);
                    Assert.Contains("AuthException", SmartOneService.GetSmartOneStatus("127.0.0.1").CurrentAction);
                }
                finally
                {
                    smartOne.IsActivated = false;
                    Assert.True(WaitFor(() => !SmartOneService.GetSmartOneStatus("127.0.0.1").IsRunning));
                }
            }
        }
    }
}
