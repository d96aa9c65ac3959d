using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using quaravan.ToolBox.Misc.Snmp;
using SnmpSharpNet;
using Xunit;

namespace ToolBox.Tests
{
    /// <summary>
    /// Runs Debian's snmpd on a free loopback port with its own configuration.
    /// </summary>
    public sealed class SnmpAgentFixture : IDisposable
    {
        private readonly Process process;

        private readonly string dir;

        public int Port { get; }

        public SnmpAgentFixture()
        {
            dir = Path.Combine(Path.GetTempPath(), "toolbox-snmpd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var config = Path.Combine(dir, "snmpd.conf");
            File.WriteAllText(config, "rocommunity public 127.0.0.1\nsysLocation Printroom 42\nsysServices 72\n");
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            var start = new ProcessStartInfo(File.Exists("/usr/sbin/snmpd") ? "/usr/sbin/snmpd" : "snmpd",
                $"-f -C -c \"{config}\" -p \"{Path.Combine(dir, "pid")}\" -Lf \"{Path.Combine(dir, "log")}\" udp:127.0.0.1:{Port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["SNMP_PERSISTENT_DIR"] = dir;
            start.EnvironmentVariables["MIBS"] = "";
            process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (DateTime.UtcNow < deadline && !process.HasExited)
            {
                try
                {
                    new SnmpCommunication("127.0.0.1", Port, 300, "public", false).GetAsString("1.3.6.1.2.1.1.6.0");
                    return;
                }
                catch (SnmpException)
                {
                }
            }
            throw new InvalidOperationException("snmpd did not answer on port " + Port);
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            finally
            {
                process.Dispose();
                Directory.Delete(dir, true);
            }
        }
    }

    public class SnmpCommunicationTests : IClassFixture<SnmpAgentFixture>
    {
        private readonly SnmpAgentFixture agent;

        public SnmpCommunicationTests(SnmpAgentFixture agent)
        {
            this.agent = agent;
        }

        [Fact]
        public void ReadsTextAndNumbersFromTheAgent()
        {
            var snmp = new SnmpCommunication("127.0.0.1", agent.Port, 2000, "public");
            Assert.Equal("Printroom 42", snmp.GetAsString("1.3.6.1.2.1.1.6.0"));
            Assert.Equal(72, snmp.GetAsInt("1.3.6.1.2.1.1.7.0"));

            var next = snmp.Receive(new Oid("1.3.6.1.2.1.1.6"), PduType.GetNext);
            Assert.Equal("1.3.6.1.2.1.1.6.0", next.Pdu.VbList[0].Oid.ToString());
            Assert.Equal(PduType.GetResponse, next.Pdu.Type);
        }

        [Fact]
        public void RepeatedRawReadsAndSetsLeaveNoSocketOpen()
        {
            var snmp = new SnmpCommunication("127.0.0.1", agent.Port, 2000, "public");
            var before = Directory.GetFiles("/proc/self/fd").Length;
            for (var i = 0; i < 100; i++)
            {
                Assert.Equal("Printroom 42", snmp.Receive("1.3.6.1.2.1.1.6.0").AsString());
                Assert.NotEqual(string.Empty, snmp.Send("1.3.6.1.2.1.1.7.0", "72", "public"));
            }
            Assert.True(Directory.GetFiles("/proc/self/fd").Length - before < 50);
        }

        [Fact]
        public void WrongCommunityOrSilentAgentTimesOut()
        {
            var wrongCommunity = new SnmpCommunication("127.0.0.1", agent.Port, 300, "not-public");
            Assert.Throws<SnmpNetworkException>(() => wrongCommunity.GetAsString("1.3.6.1.2.1.1.6.0"));
        }
    }
}
