using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using quaravan.Core.DB;
using quaravan.Core.NetCard;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class CardServerTests
    {
        [Fact]
        public void ACardNumberFromAReaderLooksUpTheOwnersJobsInTheReadersQueues()
        {
            TestConfigFactory config = TestConfigFactory.Register();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            config.Values["CardServerPort"] = port;

            var queues = new List<OID>();
            INetcard reader = new Fake<INetcard>().Set("IpAddress", "127.0.0.1").Set("Virtualqueues", queues).Object;
            IUser anna = new Fake<IUser>().Set("Name", "anna").Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;
            var lookups = new List<object>();
            SchedulerTests.Register(
                ("netcardFactory", new Fake<INetcardFactory>().On("FindByIp", a => (string)a[0] == "127.0.0.1" ? reader : null).Object),
                // The default conversion of this installation drops leading zeros.
                ("cardProfileFactory", new Fake<ICardProfileFactory>().On("PrepareDefaultCardID", a => ((string)a[1]).TrimStart('0')).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByCardNumber", a => (string)a[0] == "12345678" ? anna : null).Object),
                ("jobFactory", new Fake<IJobFactory>().On("GetAllForUserAndQueues", a => { lock (lookups) lookups.Add(a[1]); return new List<IJob>(); }).Object));

            CardServer server = CardServer.GetInstance();
            server.Start();
            try
            {
                Send(port, "0012345678\r\n");
                Send(port, "99999\r\n"); // nobody's card
                var watch = Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 10000 && lookups.Count == 0)
                    System.Threading.Thread.Sleep(50);
                System.Threading.Thread.Sleep(300);
                Assert.Same(queues, Assert.Single(lookups));
            }
            finally
            {
                server.Stop();
            }
        }

        static void Send(int port, string line)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        byte[] data = Encoding.ASCII.GetBytes(line);
                        client.GetStream().Write(data, 0, data.Length);
                        return;
                    }
                }
                catch (SocketException) when (watch.ElapsedMilliseconds < 10000)
                {
                    System.Threading.Thread.Sleep(100); // the listener thread is not up yet
                }
            }
        }
    }
}
