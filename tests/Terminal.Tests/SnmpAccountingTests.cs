using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DraroRa;
using quaravan.Core.DB;
using quaravan.Core.DB.SnmpTable;
using quaravan.Core.DB.Terminal;
using quaravan.Terminal.Misc;
using Xunit;
using SnmpResult = DraroRa.SnmpResult;
using TerminalClient = DalvoViaTerminal.DalvoViaTerminal;

namespace Terminal.Tests
{
    /// <summary>
    /// The copier's SNMP agent: Debian's snmpd on a free loopback port, answering the printer and
    /// counter OIDs from a file through a pass script (the host resources modules that own the
    /// printer status OIDs are switched off).
    /// </summary>
    public sealed class CopierAgentFixture : IDisposable
    {
        private readonly Process process;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "terminal-snmpd-" + Guid.NewGuid().ToString("N"));
        public int Port { get; }

        public CopierAgentFixture()
        {
            Directory.CreateDirectory(Dir);
            // snmpd's pass_persist protocol ("pass" would cache a repeated request's answer).
            string script = Path.Combine(Dir, "pass.sh");
            File.WriteAllText(script, "#!/bin/sh\nwhile read cmd; do case \"$cmd\" in\n PING) echo PONG ;;\n"
                + " get) read oid; echo \"$oid\" >> \"" + Dir + "/requests\"; line=$(grep \"^$oid \" \"" + Dir + "/values\") && { set -- $line; echo \"$1\"; echo integer; echo \"$2\"; } || echo NONE ;;\n"
                + " getnext) read oid; echo NONE ;;\n set) read oid; read value; echo not-writable ;;\n *) exit 0 ;;\nesac; done\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            Set(new Dictionary<string, int>());
            File.WriteAllText(Path.Combine(Dir, "snmpd.conf"), "rocommunity public 127.0.0.1\n"
                + string.Concat(new[] { ".1.3.6.1.2.1.25.3", ".1.3.6.1.2.1.43", ".1.3.6.1.4.1.99" }.Select(o => "pass_persist " + o + " " + script + "\n")));
            using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            ProcessStartInfo start = new ProcessStartInfo("/usr/sbin/snmpd",
                "-f -C -c \"" + Dir + "/snmpd.conf\" -I -hr_device,hr_print -p \"" + Dir + "/pid\" -Lf \"" + Dir + "/log\" udp:127.0.0.1:" + Port) { UseShellExecute = false };
            start.EnvironmentVariables["SNMP_PERSISTENT_DIR"] = Dir;
            start.EnvironmentVariables["MIBS"] = "";
            process = Process.Start(start);
            Stopwatch watch = Stopwatch.StartNew();
            while (new Snmp("127.0.0.1", Port, 300, "public", false).GetPrinterStatus() != quaravan.ToolBox.Misc.PrinterStatus.Idle)
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(15)) throw new InvalidOperationException("snmpd did not answer on port " + Port);
            }
        }

        /// <summary>
        /// The device is running (hrDeviceStatus 2) and idle (hrPrinterStatus 3) with these counters.
        /// </summary>
        public void Set(Dictionary<string, int> counters)
        {
            string values = ".1.3.6.1.2.1.25.3.2.1.5.1 2\n.1.3.6.1.2.1.25.3.5.1.1.1 3\n" + string.Concat(counters.Select(c => "." + c.Key + " " + c.Value + "\n"));
            File.WriteAllText(Path.Combine(Dir, "values.new"), values);
            File.Copy(Path.Combine(Dir, "values.new"), Path.Combine(Dir, "values"), true);
        }

        public int TimesAskedFor(string oid)
        {
            string requests = Path.Combine(Dir, "requests");
            return File.Exists(requests) ? File.ReadAllLines(requests).Count(l => l == "." + oid) : 0;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            process.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    [Collection("Config")]
    public class SnmpAccountingTests : IClassFixture<TerminalServerFixture>, IClassFixture<CopierAgentFixture>
    {
        private const string Total = "1.3.6.1.2.1.43.10.2.1.4.1.1", PrintA4 = "1.3.6.1.4.1.99.1", CopyA4 = "1.3.6.1.4.1.99.3", CopyA4Color = "1.3.6.1.4.1.99.4";
        private readonly TerminalServerFixture server;
        private readonly CopierAgentFixture copier;

        public SnmpAccountingTests(TerminalServerFixture server, CopierAgentFixture copier)
        {
            this.server = server;
            this.copier = copier;
            server.Register();
        }

        private static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(15)) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void CopiesCountedByTheCopierArePushedToTheTerminalAndBookedWhenItPays()
        {
            IUser user = server.AddUser("gina", "6006", 1000);
            DataBase.ConfigFactory.SetValue("SnmpPort", copier.Port);
            DataBase.ConfigFactory.SetValue("SnmpWaitDoubleCheckDeviceIsReadyAfterJobStartWait", 0);
            copier.Set(new Dictionary<string, int> { { Total, 100 }, { PrintA4, 60 }, { CopyA4, 30 }, { CopyA4Color, 10 } });
            OID tableOid = new Fake<OID>().Object;
            ISnmpTable table = new Fake<ISnmpTable>().Set("Name", "copier").Set("PrintA4", PrintA4).Set("CopyA4", CopyA4).Set("CopyA4Color", CopyA4Color).Object;
            TerminalServerFixture.Set("SnmpTableFactory", new Fake<ISnmpTableFactory>().On("FindByOID", a => a[0] == tableOid ? table : null).Object);
            TerminalServerFixture.Set("MonitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Object).Object);
            using (TerminalClient terminal = new TerminalClient("127.0.0.1", server.Port))
            {
                terminal.LoginTerminal("SN-7");
                IDalvoVia stored = server.Terminals["127.0.0.1"];
                stored.IsActivated = true;
                IQueue queue = new Fake<IQueue>().Set("Oid", stored.TargetQueue).Set("Name", "copier")
                    .Set("DirectOrNull", new Fake<IDirectQueue>().Set("IpAddress", "127.0.0.1").Set("SnmpTableID", tableOid).Set("IsSnmpAccounted", true).Object).Object;
                TerminalServerFixture.Set("QueueFactory", new Fake<IQueueFactory>().On("FindByOID", a => a[0] == stored.TargetQueue ? queue : null).Object);
                terminal.Subscribe();
                terminal.LoginCard("6006");
                SessionNotification update = null;
                try
                {
                    SnmpValueInfo started = terminal.Client.startSNMPMonitoring(new Empty());
                    Assert.Equal(SnmpResult.Started, started.Result);
                    Assert.Equal(30, started.SnmpValues.CopySmallBW);
                    Assert.Equal(10, started.SnmpValues.CopySmallColor);

                    // Once the accounting thread has read its baseline too, the user copies 3 pages b/w and 1 in colour.
                    Assert.True(WaitFor(() => copier.TimesAskedFor(CopyA4Color) == 2));
                    copier.Set(new Dictionary<string, int> { { Total, 104 }, { PrintA4, 60 }, { CopyA4, 33 }, { CopyA4Color, 11 } });
                    Assert.True(terminal.SessionNotifications.TryTake(out update, TimeSpan.FromSeconds(15)));
                }
                finally
                {
                    terminal.Client.stopSNMPMonitoring(new StopSnmpRequest());
                    Assert.True(WaitFor(() => !DalvoViaSnmpAccounting.IsSnmpAccountingRunning(stored.TargetQueue)));
                }
                Assert.Equal(SessionNotificationType.UpdateSnmp, update.NotificationType);
                Assert.Equal(33, update.Snmp.SnmpValues.CopySmallBW);
                Assert.Equal(11, update.Snmp.SnmpValues.CopySmallColor);
                Assert.Equal(1000, update.Snmp.Balance);
                // The counters once the copier is idle again (after the updates of passes still
                // running), then the terminal pays the copies.
                SessionNotification final;
                while (terminal.SessionNotifications.TryTake(out final, TimeSpan.FromSeconds(5)) && final.NotificationType == SessionNotificationType.UpdateSnmp) { }
                Assert.Equal(SessionNotificationType.FinalSnmp, final?.NotificationType);
                Assert.Equal(33, final.Snmp.SnmpValues.CopySmallBW);
                TransactionResponse paid = terminal.Client.sendTransactionData(new TransactionInfo() { FormatInfo = new FormatInfo() { CopySmallBW = 3, CopySmallColor = 1 } });
                Assert.Equal(920, paid.NewBalance);
                Assert.Equal(920, user.Balance.Value);
                Assert.Equal(LogoutResult.Complete, terminal.Logout().Result);
            }
        }
    }
}
