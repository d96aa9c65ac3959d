using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quaravan.Core.App;
using quaravan.DataBase.Mongo;
using quaravan.Core.DB;
using quaravan.DataBase.Mongo.DB;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using BridgeErrorCode = quaravan.PmBridge.Misc.BridgeErrorCode;
using quaravan.ToolBox.Misc;
using Xunit;

namespace DataManager.Tests
{
    /// <summary>
    /// The DataManager program as it is started in the console (`DataManager.exe -noservice
    /// -mongodb=...`) and as a service (mono-service), on its database server (the MongoDB
    /// stand-in) on a free loopback port, with its ports set in the database beforehand.
    /// </summary>
    public partial class DataManagerStartTests : IClassFixture<DataManagerStartTests.DatabaseFixture>
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string BinDirectory()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string bin = Path.Combine(dir.FullName, "out", "bin");
                if (File.Exists(Path.Combine(bin, "DataManager.exe"))) return bin;
            }
            throw new FileNotFoundException("out/bin/DataManager.exe not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        private static Process Run(string exe, string arguments, StringBuilder output, string host = "mono")
        {
            var info = new ProcessStartInfo(host, (host == "mono" ? "" : arguments + " ") + "\"" + exe + "\" " + (host == "mono" ? arguments : ""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                WorkingDirectory = Path.GetDirectoryName(exe),
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            var process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>What the program wrote so far (its output threads append under the same lock).</summary>
        private static string Text(StringBuilder output)
        {
            lock (output) return output.ToString();
        }

        private static void Kill(Process process)
        {
            try
            {
                if (!process.HasExited) process.Kill();
                process.WaitForExit(10000);
                process.Dispose();
            }
            catch (InvalidOperationException) { }
        }

        private static bool Listens(int port)
        {
            try
            {
                using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); }
                return true;
            }
            catch (SocketException) { return false; }
        }

        private readonly DatabaseFixture db;

        public DataManagerStartTests(DatabaseFixture db)
        {
            this.db = db;
        }

        /// <summary>
        /// The database server on a free port with its own folder, shared by the starts of this
        /// class (starting a second one in the same test process crashed the Mono test host); the start
        /// configuration (database not started by the DataManager, on that port) and the ports
        /// of the servers written beforehand, everything put back at the end.
        /// </summary>
        public sealed class DatabaseFixture : IDisposable
        {
            public readonly string Bin = BinDirectory();
            public readonly int Port = FreePort();
            public readonly int Http = FreePort(), PrinterManagerLink = FreePort(), Popup = FreePort(), Card = FreePort(), Ldap = FreePort();
            // the DataManager's own database folder (<root>/db), for the start that runs its bundled database
            private readonly string dbPath;
            public readonly string StartConfig;
            private readonly string savedStartConfig;
            private Process server;

            public DatabaseFixture()
            {
                dbPath = Path.GetFullPath(Path.Combine(Bin, "..", "db"));
                Directory.CreateDirectory(dbPath);
                string startConfigDir = Path.Combine(Bin, "..", "start-config");
                StartConfig = Path.Combine(startConfigDir, "StartConfig.txt");
                savedStartConfig = File.Exists(StartConfig) ? File.ReadAllText(StartConfig) : null;
                // The database runs already: the DataManager must not start its own.
                Directory.CreateDirectory(startConfigDir);
                File.WriteAllText(StartConfig, "StartMongoDB=0" + Environment.NewLine + "MongoDbPort=" + Port + Environment.NewLine);
                EnsureRunning();

                MongoDbClient.SetServerAddress("127.0.0.1", Port);
                MongoDbClient.IsAccessible = true;
                quaravan.Core.DB.DataBase.RegisterConfigFactory(new ConfigFactory());
                Config.HttpPort = Http;
                Config.HttpPortUserPortal = FreePort();
                Config.HpPanelPort = FreePort();
                Config.Ewb2Port = FreePort();
                Config.DataManagerPort = PrinterManagerLink;
                Config.ClientPort = FreePort();
                Config.HpServicePort = FreePort();
                // switched on: the pop-up server and the card reader server; switched off: LDAP
                Config.StartPopupServer = true;
                Config.PopUpPort = Popup;
                Config.StartCardServer = true;
                Config.CardServerPort = Card;
                Config.StartLdapNoSslServer = false;
                Config.LdapPortNoSsl = Ldap;
            }

            /// <summary>Starts the server again where a DataManager's stop has shut it down.</summary>
            public void EnsureRunning()
            {
                if (server != null && !server.HasExited) return;
                server = Run(Path.Combine(Bin, "briritodb64.exe"), "--dbpath \"" + dbPath + "\" --port " + Port + " --bind_ip 127.0.0.1", new StringBuilder());
                WaitFor(() => Listens(Port), 30, "the database server to listen");
            }

            /// <summary>Stops the server on the port with the product's shutdown command.</summary>
            public void ShutDown()
            {
                System.Threading.Tasks.Task.Run(() => MongoDbClient.ShutDownServer()).Wait(20000);
                WaitFor(() => !Listens(Port), 20, "the database server to stop");
                if (server != null) server.WaitForExit(10000);
            }

            public void Dispose()
            {
                Kill(server);
                if (savedStartConfig != null) File.WriteAllText(StartConfig, savedStartConfig); else File.Delete(StartConfig);
                try { Directory.Delete(dbPath, true); } catch (Exception) { }
            }
        }

        private static string WaitForConsole(Process dataManager, StringBuilder output, int httpPort)
        {
            string page = null;
            WaitFor(() =>
            {
                Assert.False(dataManager.HasExited, "DataManager exited with " + (dataManager.HasExited ? dataManager.ExitCode : 0) + ":\n" + Text(output));
                using (var web = new WebClient())
                {
                    page = web.DownloadString("http://127.0.0.1:" + httpPort + "/");
                }
                return true;
            }, 120, "the management console to answer");
            return page;
        }

        [Fact]
        public void ConsoleStart_ServesConsoleAndPrinterManagerLink_StartsTheServersSwitchedOn()
        {
            string bin = db.Bin;
            IMonitor monitor = new MonitorFactory().Create("print-host", "127.0.0.1", 9100);
            var output = new StringBuilder();
            Process dataManager = Run(Path.Combine(bin, "DataManager.exe"), "-noservice -mongodb=127.0.0.1:" + db.Port, output);
            try
            {
                Assert.Contains("<html", WaitForConsole(dataManager, output, db.Http), StringComparison.OrdinalIgnoreCase);

                // the PrinterManager's first request: its monitor, with its IPP ports stored
                var request = new GetMonitoringPrinterListRequest { MonitorOid = monitor.Oid.ToString(), Port = 9100, IppPort = 8631, IppsPort = 8632 };
                GetMonitoringPrinterListResponse response = new DataManagerBridge("127.0.0.1", db.PrinterManagerLink, monitor.Oid.ToString()).GetMonitoringPrinterList(request);
                Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
                Assert.Equal(monitor.Oid.ToString(), response.MonitorOid);
                Assert.Equal(8631, new MonitorFactory().FindByOID(monitor.Oid).IppPort);

                WaitFor(() => Listens(db.Popup) && Listens(db.Card), 30, "the pop-up and card servers to listen");
                Assert.False(Listens(db.Ldap), "the LDAP server is switched off");
                // The defaults the scheduler runs were created at start.
                Assert.NotEmpty(new TaskFactory().GetAll());
                Assert.Equal("Default", new PriceTableFactory().GetDefault()?.Name);
            }
            finally
            {
                Kill(dataManager);
            }
        }

        [Fact]
        public void ServiceStart_ServesConsole_StopEndsTheServersAndTheProcess()
        {
            string bin = db.Bin;
            string lockFile = Path.Combine(Path.GetTempPath(), "datamanager-tests-" + Guid.NewGuid().ToString("N") + ".lock");
            var output = new StringBuilder();
            Process service = Run(Path.Combine(bin, "DataManager.exe"), "--no-daemon -l:\"" + lockFile + "\" -d:\"" + bin + "\"", output, "mono-service");
            try
            {
                Assert.Contains("<html", WaitForConsole(service, output, db.Http), StringComparison.OrdinalIgnoreCase);
                WaitFor(() => Listens(db.PrinterManagerLink) && Listens(db.Popup), 30, "the PrinterManager link and the pop-up server to listen");

                // the service manager's stop
                Process.Start("kill", "-TERM " + service.Id).WaitForExit(10000);
                Assert.True(service.WaitForExit(30000), "the service did not end after the stop:\n" + Text(output));
                Assert.False(Listens(db.Http) || Listens(db.PrinterManagerLink) || Listens(db.Popup) || Listens(db.Card));
            }
            finally
            {
                Kill(service);
                File.Delete(lockFile);
                db.EnsureRunning();
            }
        }

        [Fact]
        public void BundledDatabase_StartedByTheDataManagerOnItsPortAndFolder()
        {
            db.ShutDown();
            // the port named by -dbport alone (the start file holds none: the default is another)
            File.WriteAllText(db.StartConfig, "StartMongoDB=1" + Environment.NewLine);
            var output = new StringBuilder();
            Process dataManager = Run(Path.Combine(db.Bin, "DataManager.exe"), "-noservice -dbport=" + db.Port, output);
            try
            {
                Assert.Contains("<html", WaitForConsole(dataManager, output, db.Http), StringComparison.OrdinalIgnoreCase);
                Assert.True(Listens(db.Port));
                Assert.Contains("MongoDbPort=" + db.Port, File.ReadAllText(db.StartConfig));
                // the database the fixture wrote before: the ports the console runs on
                Assert.Equal(db.Http, Config.HttpPort);
            }
            finally
            {
                Kill(dataManager);
                if (Listens(db.Port)) db.ShutDown();
                File.WriteAllText(db.StartConfig, "StartMongoDB=0" + Environment.NewLine + "MongoDbPort=" + db.Port + Environment.NewLine);
                db.EnsureRunning();
            }
        }

        private static void WaitFor(Func<bool> probe, int seconds, string what)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            Exception last = null;
            while (DateTime.Now < deadline)
            {
                try
                {
                    if (probe()) return;
                }
                catch (Xunit.Sdk.XunitException) { throw; }
                catch (Exception e) { last = e; }
                Thread.Sleep(500);
            }
            throw new TimeoutException("waited " + seconds + " s for " + what + ": " + last);
        }
    }
}
