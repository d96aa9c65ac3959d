using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using quaravan.DataBase.Mongo;
using quaravan.DataBase.Mongo.DB;
using Xunit;

namespace DataBase.Tests
{
    /// <summary>
    /// The database server program (the MongoDB stand-in the DataManager starts) on a free loopback port
    /// with its own data folder; the product's client is pointed at it and its config factory
    /// and the factories registered as the DataManager does at start.
    /// </summary>
    public sealed class DatabaseServerFixture : IDisposable
    {
        public readonly string DbPath = Path.Combine(Path.GetTempPath(), "database-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private Process server;

        public DatabaseServerFixture()
        {
            Directory.CreateDirectory(DbPath);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Start();
            MongoDbClient.SetServerAddress("127.0.0.1", Port);
            MongoDbClient.IsAccessible = true;
            quaravan.Core.DB.DataBase.RegisterConfigFactory(new ConfigFactory());
            // the factories as the DataManager registers them (013 DataManagerApplication.RegisterFactories)
            quaravan.Core.DB.DataBase.RegisterFactories(new BOIDFactory(), new ActivityFactory(), new CardProfileFactory(),
                new ClientFactory(), new ClientSettingsFactory(), new GatewayFactory(), new DepartmentFactory(), new DeviceFactory(),
                new DomainFactory(), new EbxSessionFactory(), new EbxWorkflowFactory(), new EventLogFactory(), new JobFactory(),
                new MobileReleaseFactory(), new MonitorFactory(), new NetcardFactory(), new PermissionFactory(), new ProjectFactory(),
                new QueueFactory(), new RecordFactory(), new ReportFactory(), new RuleFactory(), new quaravan.DataBase.Mongo.DB.TaskFactory(),
                new UserDeviceStatFactory(), new UserFactory(), new MailPrintFactory(), new NotificationFactory(), new DalvoViaFactory(),
                new LoadUpFactory(), new SmartOneFactory(), new SnmpTableFactory(), new StatFactory(), new PriceTableFactory(),
                new TerminalSessionFactory(), new InstantPrintFactory(), new InstantPrintConfigFactory(), new MailTemplateFactory(),
                new IcLicenseHelper(), new HpJobFactory(), new WixInstallerFactory());
        }

        private static string ServerExe()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string exe = Path.Combine(dir.FullName, "out", "bin", "briritodb64.exe");
                if (File.Exists(exe)) return exe;
            }
            throw new FileNotFoundException("out/bin/briritodb64.exe not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        public void Start()
        {
            var info = new ProcessStartInfo("mono", "\"" + ServerExe() + "\" --dbpath \"" + DbPath + "\" --port " + Port + " --bind_ip 127.0.0.1")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            server = Process.Start(info);
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();

            var deadline = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < deadline)
            {
                Assert.False(server.HasExited, "the database server exited with code " + (server.HasExited ? server.ExitCode : 0));
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, Port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new TimeoutException("the database server did not listen on port " + Port);
        }

        /// <summary>
        /// Shuts the server down with the product's own shutdown command (the server writes its data
        /// and exits) and starts it again on the same data folder and port. A server that has not
        /// exited 20 s after the command is ended, so a slow exit cannot hold the test run.
        /// </summary>
        public void Restart()
        {
            Task.Run(() => MongoDbClient.ShutDownServer()).Wait(20000);
            Stop(20000);
            Start();
        }

        private void Stop(int waitMilliseconds)
        {
            try
            {
                if (!server.WaitForExit(waitMilliseconds))
                {
                    server.Kill();
                    server.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException) { }
        }

        public void Dispose()
        {
            Stop(0);
            try { Directory.Delete(DbPath, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("database")]
    public sealed class DatabaseCollection : ICollectionFixture<DatabaseServerFixture>
    {
    }
}
