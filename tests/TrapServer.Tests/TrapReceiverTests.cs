using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using quaravan.TrapServer.Server;
using Xunit;

namespace TrapServer.Tests
{
    /// <summary>
    /// Traps sent with net-snmp's snmptrap (Debian package snmp) to a loopback port, received and
    /// decoded by TrapReceiverBase.
    /// </summary>
    public class TrapReceiverTests
    {
        const string Prefix = "1.3.6.1.4.1.1129.2.3.50.1.3.32.";

        sealed class Receiver : TrapReceiverBase
        {
            readonly int port;
            readonly string filter;
            public readonly ManualResetEventSlim Received = new ManualResetEventSlim();
            public string Ip;
            public readonly System.Collections.Concurrent.ConcurrentQueue<string> Senders = new System.Collections.Concurrent.ConcurrentQueue<string>();
            public Trap Trap;

            public Receiver(int port, string filter) { this.port = port; this.filter = filter; }

            protected override int GetPort() => port;
            protected override bool LogTrap() => false;
            protected override string TrapFilter() => filter;
            public readonly ManualResetEventSlim Failed = new ManualResetEventSlim();
            public string Error;
            protected override void EventLogError(string i18nKey, params string[] values) { Error = i18nKey + ": " + string.Join("|", values); Failed.Set(); }
            protected override void ProcessTrap(string ip, Trap trap) { Ip = ip; Trap = trap; Senders.Enqueue(ip); Received.Set(); }
        }

        static int FreeUdpPort()
        {
            using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        static void SnmpTrap(string arguments)
        {
            var psi = new ProcessStartInfo("snmptrap", arguments) { UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                Assert.True(p.WaitForExit(10000), "snmptrap did not finish");
                Assert.True(p.ExitCode == 0, p.StandardError.ReadToEnd());
            }
        }

        static string JobLog(string version, int port, string from = "127.0.0.1")
        {
            string vbs = $"{Prefix}2 x \"00 00 01 2C\" {Prefix}3 s job-42 {Prefix}4 s alice " +
                         $"{Prefix}14 x \"41 00 42 00\" {Prefix}53 i 7";
            return version == "1"
                ? $"-v 1 -c public --clientaddr={from} 127.0.0.1:{port} 1.3.6.1.4.1.1129.2.3.50 {from} 6 1 \"\" {vbs}"
                : $"-v 2c -c public --clientaddr={from} 127.0.0.1:{port} \"\" 1.3.6.1.4.1.1129.2.3.50.0.1 {vbs}";
        }

        /// <summary>Sends until the receiver's thread has bound the port and a trap got through.</summary>
        static bool SendUntilReceived(Receiver receiver, string arguments, TimeSpan limit)
        {
            var watch = Stopwatch.StartNew();
            do
            {
                SnmpTrap(arguments);
                if (receiver.Received.Wait(500)) return true;
            }
            while (watch.Elapsed < limit);
            return false;
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2c")]
        public void JobLogTrapIsDecodedAndHandedToTheSubclass(string version)
        {
            int port = FreeUdpPort();
            var receiver = new Receiver(port, "");
            receiver.Start();
            try
            {
                Assert.True(SendUntilReceived(receiver, JobLog(version, port), TimeSpan.FromSeconds(15)), "no trap reached ProcessTrap");

                Assert.Equal("127.0.0.1", receiver.Ip);
                Assert.Equal("127.0.0.1", receiver.Trap.IpAddress);
                Assert.Equal("300", receiver.Trap.LogID);
                Assert.Equal("job-42", receiver.Trap.JobID);
                Assert.Equal("alice", receiver.Trap.Username);
                Assert.Equal("AB", receiver.Trap.DocumentName);
                Assert.Equal("7", receiver.Trap.PrintCountPages1);
                Assert.Equal("7", receiver.Trap.PrintCountPages[0]);
            }
            finally
            {
                receiver.Stop();
            }
        }

        [Fact]
        public void TrapFromFilteredSenderIsSkipped()
        {
            int port = FreeUdpPort();
            var receiver = new Receiver(port, "127.0.0.2");
            receiver.Start();
            try
            {
                Assert.True(SendUntilReceived(receiver, JobLog("1", port), TimeSpan.FromSeconds(15)), "no trap reached ProcessTrap");
                SnmpTrap(JobLog("1", port, "127.0.0.2"));

                // A late trap of the first sends may still come in; none may come from the filtered sender.
                Thread.Sleep(2000);
                Assert.DoesNotContain("127.0.0.2", receiver.Senders);
            }
            finally
            {
                receiver.Stop();
            }
        }

        [Fact]
        public void BusyTrapPortIsReportedToTheEventLog()
        {
            using (var busy = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                busy.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false); // Mono shares ports by default
                busy.Bind(new IPEndPoint(IPAddress.Any, 0));
                int port = ((IPEndPoint)busy.LocalEndPoint).Port;
                var receiver = new Receiver(port, "");
                receiver.Start();

                Assert.True(receiver.Failed.Wait(10000), "no event log entry");
                Assert.Equal("event.trapreceiver.start.failed: Port " + port + " is already in use", receiver.Error);
            }
        }
    }
}
