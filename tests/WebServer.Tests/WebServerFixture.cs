using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.DataBase.Mongo;
using quaravan.DataBase.Mongo.DB;
using quaravan.WebServer;
using Xunit;

namespace WebServer.Tests
{
    /// <summary>
    /// The database server program (the MongoDB stand-in the DataManager starts) on a free loopback port, the
    /// product's factories registered as the DataManager registers them, and the web servers started through
    /// WebServers on free ports.
    /// </summary>
    public sealed class WebServerFixture : IDisposable
    {
        public const string Admin = "admin";
        public const string AdminPassword = "admin-secret-1";
        private readonly string dbPath = Path.Combine(Path.GetTempPath(), "webserver-tests-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;
        /// <summary>This host's PrinterManager listener (it opens its port 3 s after the start: started first).</summary>
        public readonly PrinterManagerSide PrinterManager = new PrinterManagerSide();
        public readonly int PrinterManagerPort = FreePort();

        public WebServerFixture()
        {
            // The bridge to the PrinterManager unencrypted, as the README's first start sets it.
            quaravan.PmBridge.Misc.Config.CryptDataPrinterManagerCommunication = false;
            PrinterManager.Start(PrinterManagerPort);
            Directory.CreateDirectory(dbPath);
            int dbPort = FreePort();
            server = Process.Start(new ProcessStartInfo("mono", "\"" + ServerExe() + "\" --dbpath \"" + dbPath + "\" --port " + dbPort + " --bind_ip 127.0.0.1")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            WaitForPort(dbPort);

            MongoDbClient.SetServerAddress("127.0.0.1", dbPort);
            MongoDbClient.IsAccessible = true;
            quaravan.Core.DB.DataBase.RegisterConfigFactory(new ConfigFactory());
            quaravan.Core.DB.DataBase.RegisterFactories(
                new BOIDFactory(), new ActivityFactory(), new CardProfileFactory(), new ClientFactory(), new ClientSettingsFactory(),
                new GatewayFactory(), new DepartmentFactory(), new DeviceFactory(), new DomainFactory(), new EbxSessionFactory(),
                new EbxWorkflowFactory(), new EventLogFactory(), new JobFactory(), new MobileReleaseFactory(), new MonitorFactory(),
                new NetcardFactory(), new PermissionFactory(), new ProjectFactory(), new QueueFactory(), new RecordFactory(),
                new ReportFactory(), new RuleFactory(), new TaskFactory(), new UserDeviceStatFactory(), new UserFactory(),
                new MailPrintFactory(), new NotificationFactory(), new DalvoViaFactory(), new LoadUpFactory(), new SmartOneFactory(),
                new SnmpTableFactory(), new StatFactory(), new PriceTableFactory(), new TerminalSessionFactory(), new InstantPrintFactory(),
                new InstantPrintConfigFactory(), new MailTemplateFactory(), new IcLicenseHelper(), new HpJobFactory(), new WixInstallerFactory());
            // As the DataManager's start: the built-in report templates.
            quaravan.Core.DB.DataBase.ReportFactory.CreateDefaults();

            Config.AdminName = Admin;
            Config.AdminPassword = AdminPassword;
            Config.UseSSL = false;
            Config.UserportalUseSSL = false;
            Config.StartHttpPortUserPortal = true;
            Config.HttpPort = FreePort();
            Config.HttpPortUserPortal = FreePort();
            Config.HpPanelPort = FreePort();
            Config.Ewb2Port = FreePort();
            Config.OpenPlatformPort = FreePort();
            Config.HpServicePort = FreePort();
            WebServers.GetInstance().Start();
            WaitForPort(Config.HttpPort);
        }

        public static string Url(int port, string pathAndQuery) => "http://127.0.0.1:" + port + pathAndQuery;

        /// <summary>A browser: keeps the session cookie the servers set.</summary>
        public static HttpClient Browser()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true }) { Timeout = TimeSpan.FromSeconds(60) };
        }

        public static JObject Ajax(HttpClient browser, int port, string query, params string[] args)
        {
            var body = new StringBuilder("query=" + Uri.EscapeDataString(query));
            for (int i = 0; i + 1 < args.Length; i += 2)
                body.Append("&" + Uri.EscapeDataString(args[i]) + "=" + Uri.EscapeDataString(args[i + 1]));
            var content = new StringContent(body.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded");
            string answer = browser.PostAsync(Url(port, "/ajax"), content).Result.Content.ReadAsStringAsync().Result;
            return JObject.Parse(answer);
        }

        /// <summary>DoLogin's auth: Base64 of one padding character, Base64("NN" + name + password), one more.</summary>
        public static string Auth(string name, string password)
        {
            string inner = Convert.ToBase64String(Encoding.UTF8.GetBytes(name.Length.ToString("00") + name + password));
            return Convert.ToBase64String(Encoding.UTF8.GetBytes("x" + inner + "x"));
        }

        public static JObject SignIn(HttpClient browser, int port, string name, string password)
        {
            return Ajax(browser, port, "DoLogin", "auth", Auth(name, password));
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void WaitForPort(int port, int seconds = 30)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < deadline)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
            throw new TimeoutException("nothing listens on port " + port);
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

        public void Dispose()
        {
            try { WebServers.GetInstance().Stop(); } catch (Exception) { }
            PrinterManager.Stop();
            try { server.Kill(); server.WaitForExit(10000); } catch (Exception) { }
            try { Directory.Delete(dbPath, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("web")]
    public sealed class WebCollection : ICollectionFixture<WebServerFixture>
    {
    }
}
