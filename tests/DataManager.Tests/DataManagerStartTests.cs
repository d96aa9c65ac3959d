using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using quaravan.Core.App;
using quaravan.DataBase.Mongo;
using quaravan.DataBase.Mongo.DB;
using Xunit;

namespace DataManager.Tests
{
    /// <summary>
    /// The DataManager program as it is started in the console: its database server (the MongoDB
    /// stand-in) on a free loopback port, its ports set in the database beforehand, then
    /// `DataManager.exe -noservice -mongodb=...` until the management console answers.
    /// </summary>
    public class DataManagerStartTests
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

        private static Process Run(string exe, string arguments, StringBuilder output)
        {
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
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

        private static void Kill(Process process)
        {
            try
            {
                if (!process.HasExited) process.Kill();
                process.WaitForExit(10000);
            }
            catch (InvalidOperationException) { }
        }

        [Fact]
        public void ConsoleStartServesTheManagementConsole()
        {
            string bin = BinDirectory();
            string startConfigDir = Path.Combine(bin, "..", "start-config");
            string startConfig = Path.Combine(startConfigDir, "StartConfig.txt");
            string savedStartConfig = File.Exists(startConfig) ? File.ReadAllText(startConfig) : null;
            string dbPath = Path.Combine(Path.GetTempPath(), "datamanager-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dbPath);
            int dbPort = FreePort();
            var dbOutput = new StringBuilder();
            var output = new StringBuilder();
            Process db = Run(Path.Combine(bin, "briritodb64.exe"), "--dbpath \"" + dbPath + "\" --port " + dbPort + " --bind_ip 127.0.0.1", dbOutput);
            Process dataManager = null;
            try
            {
                // The database runs already: the DataManager must not start its own.
                Directory.CreateDirectory(startConfigDir);
                File.WriteAllText(startConfig, "StartMongoDB=0" + Environment.NewLine);

                MongoDbClient.SetServerAddress("127.0.0.1", dbPort);
                MongoDbClient.IsAccessible = true;
                quaravan.Core.DB.DataBase.RegisterConfigFactory(new ConfigFactory());
                WaitFor(() => { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, dbPort); } return true; }, 30, "the database server to listen");
                int httpPort = FreePort();
                Config.HttpPort = httpPort;
                Config.HttpPortUserPortal = FreePort();
                Config.HpPanelPort = FreePort();
                Config.Ewb2Port = FreePort();
                Config.DataManagerPort = FreePort();

                dataManager = Run(Path.Combine(bin, "DataManager.exe"), "-noservice -mongodb=127.0.0.1:" + dbPort, output);
                string page = null;
                WaitFor(() =>
                {
                    Assert.False(dataManager.HasExited, "DataManager exited with " + (dataManager.HasExited ? dataManager.ExitCode : 0) + ":\n" + output);
                    using (var web = new WebClient())
                    {
                        page = web.DownloadString("http://127.0.0.1:" + httpPort + "/");
                    }
                    return true;
                }, 120, "the management console to answer");

                Assert.Contains("<html", page, StringComparison.OrdinalIgnoreCase);
                // The defaults the scheduler runs were created at start.
                Assert.NotEmpty(new TaskFactory().GetAll());
            }
            finally
            {
                if (dataManager != null) Kill(dataManager);
                Kill(db);
                if (savedStartConfig != null) File.WriteAllText(startConfig, savedStartConfig); else File.Delete(startConfig);
                try { Directory.Delete(dbPath, true); } catch (Exception) { }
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
