using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MongoDB.Bson;
using MongoDB.Driver;
using quaravan.ToolBox.Cloud;
using Xunit;

namespace ToolBox.Tests
{
    [Collection("ToolBox process state")]
    public class SmallBusinessDatabaseTests
    {
        /// <summary>The database server of out/bin, started as its own process on a free loopback port.</summary>
        private static Process StartServer(string dbpath, int port)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "quaravan.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            var process = Process.Start(new ProcessStartInfo(Path.Combine(root, "out", "bin", "briritodb64.exe"),
                "--dbpath \"" + dbpath + "\" --port " + port + " --bind_ip 127.0.0.1 --smallfiles")
            { UseShellExecute = false, RedirectStandardOutput = true });
            var ready = process.StandardOutput.ReadLineAsync();
            while (ready.Wait(20000) && ready.Result != null && !ready.Result.Contains("waiting for connections"))
                ready = process.StandardOutput.ReadLineAsync();
            Assert.True(ready.IsCompleted && ready.Result != null, "the database server did not start");
            return process;
        }

        [Fact]
        public void EachTenantGetsItsOwnDatabaseOnTheSharedServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string dbpath = Path.Combine(Path.GetTempPath(), "smallbusiness-db-" + Guid.NewGuid().ToString("N"));
            Process server = StartServer(dbpath, port);
            try
            {
                SmallBusiness.InitConfig(port, false, false);
                CloudManager.StartupInfo.SmallBusinessDatas.Add(new StartupInfoData { Uid = "abc-99" });

                MongoDatabase tenant = SmallBusiness.GetDatabase("abc-99");
                Assert.True(tenant.GetCollection("config_pm").Insert(new BsonDocument("language", "de")).Ok);

                Assert.Same(tenant, SmallBusiness.GetDatabase("abc-99"));
                Assert.Equal("de", SmallBusiness.GetDatabase("abc-99").GetCollection("config_pm").FindOne()["language"].AsString);
                MongoDatabase system = SmallBusiness.GetDatabase(SmallBusiness.ConstSystemUid);
                Assert.NotEqual(tenant.Name, system.Name);
                Assert.Null(system.GetCollection("config_pm").FindOne());
                Assert.Throws<Exception>(() => SmallBusiness.GetDatabase("not-a-tenant"));
            }
            finally
            {
                try
                {
                    SmallBusiness.GetDatabase(SmallBusiness.ConstSystemUid).Server.GetDatabase("admin").RunCommand(new CommandDocument { { "shutdown", 1 } });
                }
                catch (IOException) { }
                if (!server.WaitForExit(10000)) server.Kill();
                Directory.Delete(dbpath, true);
            }
        }
    }
}
