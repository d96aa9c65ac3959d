using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using quaravan.Core.DB;
using quaravan.Core.App;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.DB.Terminal;
using quaravan.Terminal.Communication;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Terminal.Tests
{
    [Collection("Config")]
    public class LoadUpTests
    {
        [Fact]
        public void BootAnnouncementConnectsToTheTerminalWhichIsRegisteredUnderItsAddressAndMac()
        {
            TestConfigFactory.Register();
            string[] created = null;
            TerminalServerFixture.Set("JobFactory", new Fake<IJobFactory>().On("GetAll", a => new List<IJob>()).Object);
            TerminalServerFixture.Set("LoadUpFactory", new Fake<ILoadUpFactory>()
                .On("Create", a => { created = new[] { (string)a[0], (string)a[1] }; return new Fake<ILoadUp>().Set("IpAddress", a[0]).Object; }).Object);
            MethodInfo process = typeof(BootMonitorLoadUp).GetMethod("Process", BindingFlags.NonPublic | BindingFlags.Instance);

            using (LoadUpTerminal.LoadUpTerminal terminal = new LoadUpTerminal.LoadUpTerminal())
            {
                IPEndPoint from = new IPEndPoint(terminal.Address, 40000);
                // A broadcast shorter than 256 bytes is not a terminal's.
                process.Invoke(BootMonitorLoadUp.GetInstance(), new object[] { new byte[100], from });
                Assert.False(terminal.Received.TryTake(out _, TimeSpan.FromSeconds(1)));

                process.Invoke(BootMonitorLoadUp.GetInstance(), new object[] { terminal.Announcement("0011223344AB"), from });
                Assert.True(terminal.Received.TryTake(out KeyValuePair<byte, byte[]> first, TimeSpan.FromSeconds(15)));
                Assert.Equal(LoadUpTerminal.LoadUpTerminal.EmbeddedIdCommand, first.Key);

                Stopwatch watch = Stopwatch.StartNew();
                while (created == null && watch.Elapsed < TimeSpan.FromSeconds(15)) Thread.Sleep(50);
                Assert.Equal(new[] { terminal.Address.ToString(), "44AB" }, created);
            }
        }

        [Fact]
        public void TerminalWhoseEmbeddedIdAnswerComesLateIsStillRegisteredAsDalvoVia()
        {
            TestConfigFactory.Register();
            string[] dalvoVia = null;
            bool loadUp = false;
            TerminalServerFixture.Set("JobFactory", new Fake<IJobFactory>().On("GetAll", a => new List<IJob>()).Object);
            TerminalServerFixture.Set("DalvoViaFactory", new Fake<IDalvoViaFactory>()
                .On("Create", a => { dalvoVia = new[] { (string)a[0], (string)a[1] }; return new Fake<IDalvoVia>().Object; }).Object);
            TerminalServerFixture.Set("LoadUpFactory", new Fake<ILoadUpFactory>().On("Create", a => { loadUp = true; return new Fake<ILoadUp>().Object; }).Object);
            IPAddress address = new IPAddress(new byte[] { 127, 65, 57, (byte)new Random().Next(2, 255) });
            TcpListener listener1234 = new TcpListener(address, 1234), listener1235 = new TcpListener(address, 1235);
            listener1234.Start();
            listener1235.Start();
            try
            {
                // The terminal answers the embedded-id request (6 bytes) 600 ms later, with a DalvoVia's id.
                new Thread(() =>
                {
                    NetworkStream stream = listener1234.AcceptTcpClient().GetStream();
                    for (int i = 0; i < 6; i++) stream.ReadByte();
                    Thread.Sleep(600);
                    byte[] ack = LoadUpTerminal.LoadUpTerminal.Frame(0x06, new byte[] { (byte)'D', (byte)',', 0x01 });
                    stream.Write(ack, 0, ack.Length);
                }) { IsBackground = true }.Start();
                new ConnectedThread(address, "0011223344EF");
                Assert.Equal(new[] { address.ToString(), "machine ID: 44EF" }, dalvoVia);
                Assert.False(loadUp);
            }
            finally
            {
                listener1234.Stop();
                listener1235.Stop();
            }
        }

        [Fact]
        public void CardLoginOpensTheAddValueSessionAndTheCashPaidInIsBookedOnTheBalance()
        {
            TestConfigFactory.Register();
            List<object[]> activities = new List<object[]>();
            ILoadUp loadUp = null;
            IUser ida = new Fake<IUser>().Set("Name", "ida").Set("Fullname", "Ida").Set("IsActivated", true).Set("AccountingType", UserAccType.Balance)
                .Set("Balance", new Fake<IBalance>().Set("Value", 500).Object).Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Object).Object;
            TerminalServerFixture.Set("JobFactory", new Fake<IJobFactory>().On("GetAll", a => new List<IJob>()).Object);
            TerminalServerFixture.Set("DalvoViaFactory", new Fake<IDalvoViaFactory>().Object);
            TerminalServerFixture.Set("CardProfileFactory", new Fake<ICardProfileFactory>().On("PrepareDefaultCardID", a => a[1]).Object);
            TerminalServerFixture.Set("UserFactory", new Fake<IUserFactory>().On("FindByCardNumber", a => (string)a[0] == "0815" ? ida : null).Object);
            TerminalServerFixture.Set("ActivityFactory", new Fake<IActivityFactory>().On("Create", a => { activities.Add(a); return null; }).Object);
            TerminalServerFixture.Set("LoadUpFactory", new Fake<ILoadUpFactory>()
                .On("Create", a => loadUp = new Fake<ILoadUp>().Set("IpAddress", a[0]).Set("IsActivated", true).Set("EnableCardreader", true)
                    .Set("HeaderFooter", new Fake<IHeaderFooter>().Object).Object)
                .On("FindByIp", a => loadUp).Object);
            MethodInfo process = typeof(BootMonitorLoadUp).GetMethod("Process", BindingFlags.NonPublic | BindingFlags.Instance);
            CSProduct product = Application.CSProduct;
            Application.CSProduct = CSProduct.TALLEZO; // the LoadUp screens of the products that sell it
            try
            {
                using (LoadUpTerminal.LoadUpTerminal terminal = new LoadUpTerminal.LoadUpTerminal())
                {
                    process.Invoke(BootMonitorLoadUp.GetInstance(), new object[] { terminal.Announcement("0011223344CD"), new IPEndPoint(terminal.Address, 40000) });
                    Stopwatch watch = Stopwatch.StartNew();
                    while (loadUp == null && watch.Elapsed < TimeSpan.FromSeconds(15)) Thread.Sleep(50);
                    // The card is swiped once the server's start screen is sent (its packets stop).
                    KeyValuePair<byte, byte[]> packet;
                    List<byte> seen = new List<byte>();
                    while (terminal.Received.TryTake(out packet, TimeSpan.FromSeconds(1))) seen.Add(packet.Key);

                    // DC1 "B4" from the card reader ("2"): the add value screen shows the balance.
                    terminal.Send(0x11, "B420815");
                    do { Assert.True(terminal.Received.TryTake(out packet, TimeSpan.FromSeconds(15)), string.Join(",", seen)); seen.Add(packet.Key); }
                    while (packet.Key != 194);
                    Assert.Equal("60,500,2147483647,1Ida", Encoding.Default.GetString(packet.Value));

                    // The session ends (DC1 "A0", closed by keypad) with the balance after the cash paid in.
                    // (The server reads one packet per read: the terminal answers after the ack has gone.)
                    while (terminal.Received.TryTake(out packet, TimeSpan.FromSeconds(1))) { }
                    terminal.Send(0x11, "A0270000");
                    watch.Restart();
                    while (activities.Count == 0 && watch.Elapsed < TimeSpan.FromSeconds(15)) Thread.Sleep(50);
                    Assert.Equal(700, ida.Balance.Value);
                    object[] added = Assert.Single(activities);
                    Assert.Equal(ActivityType.AddBalance, added[0]);
                    Assert.Equal(200, added[2]);
                }
            }
            finally
            {
                Application.CSProduct = product;
            }
        }
    }
}
