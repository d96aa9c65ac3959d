using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Printing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.PmBridge.Misc;
using Config = quaravan.PrinterManager.Misc.Config;
using Crypter = quaravan.ToolBox.Misc.Crypter;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Net;
using quaravan.ToolBox.Misc;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>What the DataManager asks of the PrinterManager over the bridge (jobs 2, 7, 11, 12, 13, 14, 17).</summary>
    [Collection("DataManager")]
    public class DataManagerRequestTests
    {
        static readonly string PmKey = @"HKEY_LOCAL_MACHINE\SOFTWARE" + (IntPtr.Size == 8 ? @"\Wow6432Node" : "") + @"\bririTo\PrinterManager";
        readonly Link link;
        public DataManagerRequestTests(Link link) { this.link = link; }

        /// <summary>A printer on a loopback port that keeps what it receives.</summary>
        sealed class Printer : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            public readonly int Port;
            public Printer() { listener.Start(); Port = ((IPEndPoint)listener.LocalEndpoint).Port; }

            public string Receive()
            {
                var accept = listener.AcceptTcpClientAsync();
                Assert.True(accept.Wait(20000), "the printer received nothing");
                using (var client = accept.Result)
                using (var ms = new MemoryStream())
                {
                    client.ReceiveTimeout = 20000;
                    client.GetStream().CopyTo(ms);
                    return Encoding.ASCII.GetString(ms.ToArray());
                }
            }

            public void Dispose() => listener.Stop();
        }

        static string Queue(string prefix, string port, bool paused)
        {
            string queue = prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            FolderSpooler.AddQueue(queue, port);
            if (paused)
                using (var q = new PrintQueue(new LocalPrintServer(), queue)) q.Pause();
            return queue;
        }

        static int HeldJob(string queue, string data)
        {
            int id = FolderSpooler.NewJob(queue, "doc", "alice", 1);
            File.WriteAllText(FolderSpooler.DataFile(id), data);
            FolderSpooler.SetStatus(id, System.Printing.PrintJobStatus.Paused, System.Printing.PrintJobStatus.Spooling);
            return id;
        }

        static string NextStatus(DataManagerSide dm, string jobId)
        {
            string s;
            do Assert.True(dm.Statuses.TryTake(out s, 20000), "no status of job " + jobId);
            while (!s.StartsWith(jobId + ":"));
            return s;
        }

        [Fact]
        public void ReleasedJobIsPrintedWithItsNewHeaderItsProgressReportedAndItsFileDeleted()
        {
            var dm = link.Use();
            string pdf = "%PDF-1.4\n1 0 obj << /Type /Catalog >> endobj\ntrailer << /Root 1 0 R >>\n%%EOF\n";
            string jobId = "R" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), jobId + ".SPL");
            File.WriteAllText(file, pdf, Encoding.ASCII);

            using (var printer = new Printer())
            {
                var job = new ReleaseJobInfo
                {
                    JobID = jobId, FileName = jobId + ".SPL", DeviceIP = "127.0.0.1", ConnectionType = DeviceConnectionType.Raw, RawPort = printer.Port,
                    NewJobName = "report", NewUserLogin = "alice", NewLdapName = "alice", Keep = false,
                    Pjl = PrintJobLanguage.PDF, PjlHeaderType = PjlHeaderType.PDF, DeviceType = DeviceType.Ebx,
                    SetColor = "", SetCopies = "", Copies = "1"
                };
                var response = link.Bridge.ReleaseJobs(new ReleaseJobsRequest { Jobs = { job } });
                Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
                Assert.True(response.Result);

                string data = printer.Receive();
                Assert.StartsWith("\u001B%-12345X@PJL ENTER LANGUAGE=PDF\r\n", data);
                Assert.Contains(pdf, data);
                Assert.Equal(jobId + ":Transfer:", NextStatus(dm, jobId));
                Assert.Equal(jobId + ":Printed:", NextStatus(dm, jobId));
                for (int i = 0; i < 50 && File.Exists(file); i++) Thread.Sleep(100);
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void JobForAPrinterThatRefusesIsRetriedUntilTheSpoolerTimeoutThenReportedAndDeleted()
        {
            var dm = link.Use();
            int timeout = Config.SpoolerTimeout, wait = Config.SpoolerWaitError;
            Config.SpoolerTimeout = 1500;
            Config.SpoolerWaitError = 200;
            try
            {
                string jobId = "E" + Guid.NewGuid().ToString("N").Substring(0, 8);
                string file = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), jobId + ".SPL");
                File.WriteAllText(file, "%PDF-1.4\n%%EOF\n", Encoding.ASCII);
                var job = new ReleaseJobInfo
                {
                    JobID = jobId, FileName = jobId + ".SPL", DeviceIP = "127.0.0.5", ConnectionType = DeviceConnectionType.Raw, RawPort = Spool.FreePort(),
                    NewJobName = "report", NewUserLogin = "alice", NewLdapName = "alice", Keep = false,
                    Pjl = PrintJobLanguage.PDF, PjlHeaderType = PjlHeaderType.PDF, DeviceType = DeviceType.Ebx,
                    SetColor = "", SetCopies = "", Copies = "1"
                };
                Assert.True(link.Bridge.ReleaseJobs(new ReleaseJobsRequest { Jobs = { job } }).Result);

                var statuses = new List<string>();
                do statuses.Add(NextStatus(dm, jobId));
                while (!statuses.Last().Contains("SpoolerTimeout"));
                Assert.Equal(jobId + ":Transfer:", statuses[0]);
                Assert.StartsWith(jobId + ":Error:", statuses[1]);
                Assert.Contains(jobId + ":Transfer:", statuses.Skip(2)); // tried again
                Assert.Equal(jobId + ":Error:SpoolerTimeout (1 s) reached. Printer IP address: 127.0.0.5", statuses.Last());
                Assert.Equal(jobId + ":PrintError:spooler_timeout", NextStatus(dm, jobId));
                for (int i = 0; i < 50 && File.Exists(file); i++) Thread.Sleep(100);
                Assert.False(File.Exists(file));
            }
            finally
            {
                Config.SpoolerTimeout = timeout;
                Config.SpoolerWaitError = wait;
            }
        }

        /// <summary>The IPP client program where the PrinterManager starts it (bin\ippclient.exe beside the program folder): this tree's out/bin.</summary>
        static void InstallIppClient()
        {
            string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "bin"));
            if (File.Exists(Path.Combine(bin, "ippclient.exe")))
                return;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "out", "bin", "ippclient.exe")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            System.Diagnostics.Process.Start("ln", "-sfn \"" + Path.Combine(root, "out", "bin") + "\" \"" + bin + "\"").WaitForExit(10000);
        }

        [Fact]
        public void ReleasedJobGoesToAnIppPrinterThroughTheIppClientInTheProVersionOnly_AndTheIppUrlTestGivesItsVersion()
        {
            InstallIppClient();
            var dm = link.Use();
            var requests = new System.Collections.Concurrent.BlockingCollection<byte[]>();
            int port = Spool.FreePort();
            var printer = new HttpListener();
            printer.Prefixes.Add("http://127.0.0.1:" + port + "/");
            printer.Start();
            Task.Run(() =>
            {
                while (printer.IsListening)
                {
                    var context = printer.GetContext();
                    using (var ms = new MemoryStream())
                    {
                        context.Request.InputStream.CopyTo(ms);
                        requests.Add(ms.ToArray());
                    }
                    byte[] ok = { 2, 0, 0, 0, 0, 0, 0, 1, 3 }; // IPP 2.0 successful-ok, no attributes
                    context.Response.ContentType = "application/ipp";
                    context.Response.OutputStream.Write(ok, 0, ok.Length);
                    context.Response.Close();
                }
            });
            bool pro = Config.ProVersion;
            string url = "ipp://127.0.0.1:" + port + "/ipp/print";
            try
            {
                // IPP printing is a feature of the pro version
                Config.ProVersion = false;
                string refused = "N" + Guid.NewGuid().ToString("N").Substring(0, 8);
                File.WriteAllText(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), refused + ".SPL"), "%PDF-1.4\n%%EOF\n", Encoding.ASCII);
                link.Bridge.ReleaseJobs(new ReleaseJobsRequest { Jobs = { new ReleaseJobInfo { JobID = refused, FileName = refused + ".SPL", DeviceIP = "127.0.0.6", ConnectionType = DeviceConnectionType.Ipps, IppUrl = url, Keep = true } } });
                Assert.Equal(refused + ":Transfer:", NextStatus(dm, refused));
                Assert.Equal(refused + ":Error:IPP Printing is only available in ProVersion.", NextStatus(dm, refused));
                Assert.False(requests.TryTake(out _, 500));
                Config.ProVersion = true;

                Assert.Equal("2.0", link.Bridge.TestIpp(new TestIppRequest { Url = url }).IppVersion);
                Assert.True(requests.TryTake(out _, 1000));

                string pdf = "%PDF-1.4\n1 0 obj << /Type /Catalog >> endobj\ntrailer << /Root 1 0 R >>\n%%EOF\n";
                string jobId = "I" + Guid.NewGuid().ToString("N").Substring(0, 8);
                File.WriteAllText(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), jobId + ".SPL"), pdf, Encoding.ASCII);
                var job = new ReleaseJobInfo
                {
                    JobID = jobId, FileName = jobId + ".SPL", DeviceIP = "127.0.0.3", ConnectionType = DeviceConnectionType.Ipps, IppUrl = url,
                    NewJobName = "report", NewUserLogin = "alice", NewLdapName = "alice", Keep = true,
                    Pjl = PrintJobLanguage.PDF, PjlHeaderType = PjlHeaderType.PDF, DeviceType = DeviceType.Ebx,
                    SetColor = "", SetCopies = "", Copies = "1"
                };
                Assert.True(link.Bridge.ReleaseJobs(new ReleaseJobsRequest { Jobs = { job } }).Result);

                Assert.Equal(jobId + ":Transfer:", NextStatus(dm, jobId));
                Assert.Equal(jobId + ":Printed:", NextStatus(dm, jobId));
                Assert.True(requests.TryTake(out byte[] printJob, 5000), "the printer received nothing");
                string body = Encoding.ASCII.GetString(printJob);
                Assert.Contains("requesting-user-name\0\u0005alice", body);
                Assert.Contains("@PJL ENTER LANGUAGE=PDF\r\n" + pdf, body);
            }
            finally
            {
                Config.ProVersion = pro;
                printer.Close();
            }
        }

        [Fact]
        public void ReleasedJobIsFetchedByAnHpDeviceWhoseJobIdAndGuidGoToTheDataManager()
        {
            var dm = link.Use();
            // Of the HP device stand-in only what printing uses: its discovery document and its IPP
            // service (its SOAP services would slow the first HTTP request of this process for seconds).
            var device = new HpDeviceStandIn.HpDevice("127.0.0.1", Spool.FreePort(), Spool.FreePort(), Spool.FreePort());
            var ipp = new HpDeviceStandIn.IppServer("127.0.0.1", device.IppsPort);
            var discovery = new HttpListener();
            discovery.Prefixes.Add("http://127.0.0.1:" + device.DiscoveryPort + "/");
            discovery.Start();
            Task.Run(() =>
            {
                while (discovery.IsListening)
                {
                    var context = discovery.GetContext();
                    context.Response.ContentType = "text/xml";
                    new System.Xml.Serialization.XmlSerializer(typeof(OXPd.Domain.ServiceDiscovery.OXPdDiscoveryTree)).Serialize(context.Response.OutputStream, device.DiscoveryTree());
                    context.Response.Close();
                }
            });
            ipp.Start();
            try
            {
                string jobId = "H" + Guid.NewGuid().ToString("N").Substring(0, 8);
                File.WriteAllText(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), jobId + ".SPL"), "%PDF-1.4\n%%EOF\n", Encoding.ASCII);
                var job = new ReleaseJobInfo
                {
                    JobID = jobId, FileName = jobId + ".SPL", DeviceIP = "127.0.0.1", ConnectionType = DeviceConnectionType.Hp,
                    NewJobName = "report", NewUserLogin = "alice", NewLdapName = "alice", Keep = true,
                    Pjl = PrintJobLanguage.PDF, PjlHeaderType = PjlHeaderType.PDF, DeviceType = DeviceType.Hp,
                    SetColor = "", SetCopies = "2", Copies = "1",
                    Hp = new ReleaseJobInfo.HpPrintParameters { HpAdminPass = "admin", HpOxpPort = (short)device.DiscoveryPort, uiContextId = "", HpColorMode = "" }
                };
                Assert.True(link.Bridge.ReleaseJobs(new ReleaseJobsRequest { Jobs = { job } }).Result);

                Assert.Equal(jobId + ":Transfer:", NextStatus(dm, jobId));
                string hpJobId = NextStatus(dm, jobId);
                var taken = ipp.Jobs.Single();
                Assert.Contains("/printUri/" + jobId + "_127.0.0.1_", taken.DocumentUri);
                Assert.Equal(jobId + ":HpJobId:" + taken.Id, hpJobId);
                Assert.Equal(jobId + ":HpGuid:" + taken.Uuid.Replace("urn:uuid:", ""), NextStatus(dm, jobId));
                Assert.Equal(jobId + ":Printed:", NextStatus(dm, jobId));
            }
            finally
            {
                ipp.Stop();
                discovery.Close();
            }
        }

        [Fact]
        public void JobsPreparedForCloudPrintGetTheirDownloadUrlsAndAreReportedReady()
        {
            var dm = link.Use();
            string jobId = "C" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string spooled = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), jobId + ".SPL");
            File.WriteAllText(spooled, "%PDF-1.4\n%%EOF\n", Encoding.ASCII);
            var job = new ReleaseJobInfo
            {
                JobID = jobId, FileName = jobId + ".SPL", DeviceSerial = "SN1", ConnectionType = DeviceConnectionType.Cloud,
                NewJobName = jobId + " report", NewUserLogin = "alice", NewLdapName = "alice", Keep = false,
                Pjl = PrintJobLanguage.PDF, PjlHeaderType = PjlHeaderType.PDF, DeviceType = DeviceType.Ebx,
                SetColor = "", SetCopies = "3", Copies = "1"
            };

            var response = link.Bridge.PrepareJobsForCloudPrint(new PrepareJobsForCloudPrintRequest { Jobs = { job } });

            Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
            string host = string.IsNullOrEmpty(Config.ExternalHostName) ? Config.IpAddress : Config.ExternalHostName;
            Assert.StartsWith("http://" + host + ":" + Config.IppHttpPort + "/printUri/SN1_", response.Urls.Single());
            Assert.EndsWith("_" + jobId, response.Urls[0]);
            // the download is the job with its new header, encrypted, in the virtual spool folder
            FileStream file;
            using (var cs = Crypter.GetCsDecrypt(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), response.Urls[0].Substring(response.Urls[0].LastIndexOf('/') + 1)), out file))
                Assert.Contains("%PDF-1.4", Encoding.ASCII.GetString(Crypter.GetDecryptedCryptoStreamAsMemoryStream(cs).ToArray()));
            file.Dispose();
            Assert.Equal(new List<int> { 3 }, response.Copies);
            Assert.Equal(jobId + ":Ready:", NextStatus(dm, jobId));
            Assert.False(File.Exists(spooled));
        }

        [Fact]
        public void IppQueuesSetByTheDataManagerReplaceTheServersQueues()
        {
            link.Use();
            string old = "ipp-old-" + Guid.NewGuid().ToString("N").Substring(0, 6), secure = "ipp-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            link.Bridge.UpdateIppQueues(new UpdateIppQueuesRequest { Queues = { new UpdateIppQueuesRequest.Queue { Name = old, Type = QueueType.IppDirect } } });
            Assert.Equal(QueueType.IppDirect, quaravan.PrinterManager.Monitor.IppServerHandler.GetQueueType(old));

            var response = link.Bridge.UpdateIppQueues(new UpdateIppQueuesRequest { Queues = { new UpdateIppQueuesRequest.Queue { Name = secure, Type = QueueType.IppVirtual } } });

            Assert.Equal(BridgeErrorCode.None, response.ErrorCode);
            Assert.Equal(QueueType.IppVirtual, quaravan.PrinterManager.Monitor.IppServerHandler.GetQueueType(secure));
            Assert.Null(Registry.GetValue(PmKey + @"\IPPServer\Queues", old, null));
        }

        [Fact]
        public void QueuesTheDataManagerListsAreHeldAndGoBackToPrintingWhenMonitoringStops()
        {
            var dm = link.Use();
            string held = Queue("Secure", "file:///tmp", false);
            string direct = Queue("Direct", "file:///tmp", true);
            dm.Monitored = new List<GetMonitoringPrinterListResponse.Queue> { new GetMonitoringPrinterListResponse.Queue { Name = held, Type = QueueType.Virtual } };

            // What the PrinterManager asks at start and every 30 minutes.
            new DataManagerConnector().GetMonitoringPrinterList(true);
            Assert.True(new PrintQueue(new LocalPrintServer(), held).IsPaused);
            Assert.Equal("Virtual", Registry.GetValue(PmKey + @"\Monitor", held, null));

            // A direct queue: watched, but printing goes on.
            var change = link.Bridge.ChangeMonitoring(new ChangeMonitoringRequest { Queues = { new ChangeMonitoringRequest.Queue { Name = direct, Type = QueueType.Direct, RawPrint = false } } });
            Assert.True(change.Result);
            Assert.False(new PrintQueue(new LocalPrintServer(), direct).IsPaused);
            Assert.Equal("Direct", Registry.GetValue(PmKey + @"\Monitor", direct, null));

            var stop = link.Bridge.StopMonitoring(new StopMonitoringRequest { Queues = { new StopMonitoringRequest.Queue { Name = held } } });
            Assert.Equal(BridgeErrorCode.None, stop.ErrorCode);
            Assert.False(new PrintQueue(new LocalPrintServer(), held).IsPaused);
            Assert.Null(Registry.GetValue(PmKey + @"\Monitor", held, null));
        }

        [Fact]
        public void TheQueueCleanerHandsOnAJobLeftInAWatchedQueue()
        {
            var dm = link.Use();
            string queue = Queue("Secure", "file:///tmp", false);
            int id = FolderSpooler.NewJob(queue, "left.pdf", "bob", 1);
            byte[] data = JobAnalysisTests.PclXlJob();
            File.WriteAllBytes(FolderSpooler.DataFile(id), data);
            FolderSpooler.SetStatus(id, System.Printing.PrintJobStatus.None, System.Printing.PrintJobStatus.Spooling);
            dm.MoveTo = "L" + id;
            string moved = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), "L" + id + ".SPL");

            link.Bridge.ChangeMonitoring(new ChangeMonitoringRequest { Queues = { new ChangeMonitoringRequest.Queue { Name = queue, Type = QueueType.Virtual } } });
            try
            {
                for (int i = 0; i < 200 && !File.Exists(moved); i++) Thread.Sleep(100);
                Assert.Equal(data, File.ReadAllBytes(moved));
                Assert.Equal(id, dm.NewJob.JobInfo.WinSpoolerID);
                Assert.Equal("bob", dm.NewJob.JobInfo.JobOwner);
                using (var q = new PrintQueue(new LocalPrintServer(), queue))
                {
                    Assert.True(q.IsPaused);
                    Assert.Null(q.GetJob(id));
                }
            }
            finally
            {
                link.Bridge.StopMonitoring(new StopMonitoringRequest { Queues = { new StopMonitoringRequest.Queue { Name = queue } } });
            }
        }

        [Fact]
        public void HeldDirectJobsArePrintedCancelledMovedAndDeletedAsTheDataManagerAsks()
        {
            link.Use();
            using (var printer = new Printer())
            {
                string queue = Queue("Direct", "socket://127.0.0.1:" + printer.Port, false);
                int print = HeldJob(queue, "print me"), cancel = HeldJob(queue, "cancel me"), move = HeldJob(queue, "move me");

                Assert.Equal(BridgeErrorCode.None, link.Bridge.ResumeDirectJob(new ResumeDirectJobRequest { WinSpoolerID = print, QueueName = queue }).ErrorCode);
                Assert.Equal("print me", printer.Receive());

                link.Bridge.CancelDirectJob(new CancelDirectJobRequest { WinSpoolerID = cancel, QueueName = queue });
                string virtualJob = "M" + move;
                link.Bridge.MoveDirectJobToVirualQueue(new MoveDirectJobToVirualQueueRequest { WinSpoolerID = move, QueueName = queue, JobID = virtualJob });
                using (var q = new PrintQueue(new LocalPrintServer(), queue))
                {
                    Assert.Null(q.GetJob(cancel));
                    Assert.Null(q.GetJob(move));
                }
                string moved = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), virtualJob + ".SPL");
                Assert.Equal("move me", File.ReadAllText(moved));

                // Deleting held jobs: only files inside the virtual spool folder.
                string outside = Path.Combine(SpoolDir.GetSpoolDirectory(), virtualJob + ".SPL");
                File.WriteAllText(outside, "keep");
                var delete = link.Bridge.DeleteJobs(new DeleteJobsRequest { IDs = { virtualJob, @"..\" + virtualJob } });
                Assert.True(delete.Result);
                Assert.False(File.Exists(moved));
                Assert.True(File.Exists(outside));
            }
        }

        [Fact]
        public void TheDataManagerMovesThePrinterManagersListenPort()
        {
            link.Use();
            int saved = Config.Port, port = Spool.FreePort();
            var moved = new quaravan.PmBridge.GetFromPM.PrinterManagerBridge("127.0.0.1", port);
            try
            {
                Assert.True(link.Bridge.ChangePort(new ChangePortRequest { PrinterManagerPort = port }).Result);
                Assert.True(Answers(moved), "nothing answers on the new port");
                Assert.Equal(port, Config.Port);
                Assert.Equal(BridgeErrorCode.SocketException, link.Bridge.GetQueueList(new GetQueueListRequest()).ErrorCode);
            }
            finally
            {
                moved.ChangePort(new ChangePortRequest { PrinterManagerPort = link.PrinterManagerPort });
                Assert.True(Answers(link.Bridge), "nothing answers on the old port again");
                Config.Port = saved;
            }
        }

        /// <summary>The listener opens its port a few seconds after it is (re)started.</summary>
        static bool Answers(quaravan.PmBridge.GetFromPM.PrinterManagerBridge bridge)
        {
            for (int i = 0; i < 200; i++, Thread.Sleep(100))
                if (bridge.GetIppServerHealthStatus(new IppServerHealthStatusRequest()).ErrorCode != BridgeErrorCode.SocketException)
                    return true;
            return false;
        }

        [Fact]
        public void QueueListAndPrinterAddressesOfQueues()
        {
            link.Use();
            string queue = Queue("Floor2", "socket://127.0.0.1:9100", false);

            Assert.Contains(queue, link.Bridge.GetQueueList(new GetQueueListRequest()).QueueList);

            var ips = link.Bridge.GetIpsForQueues(new GetIpsForQueuesRequest
            {
                Queues =
                {
                    new GetIpsForQueuesRequest.Queue { Name = queue },
                    new GetIpsForQueuesRequest.Queue { Name = "ipp", IppPrint = true, IppUrl = "ipps://127.0.0.1:631/ipp/print" },
                    new GetIpsForQueuesRequest.Queue { Name = "no-such-queue" },
                }
            }).Ips;
            Assert.Equal(new List<string> { "127.0.0.1", "127.0.0.1", "" }, ips);
        }

        [Fact]
        public void SettingsAreReadAndChangedRemotelyAndTheHeartbeatFollowsThem()
        {
            var dm = link.Use();
            int interval = Config.HeartbeatInterval;
            var set = link.Bridge.SetParameter(new SetParameterRequest { Name = "HeartbeatInterval", IntValue = 300 });
            Assert.Equal(BridgeErrorCode.None, set.ErrorCode);
            Assert.Equal(300L, Convert.ToInt64(link.Bridge.GetParameter(new GetParameterRequest { Name = "HeartbeatInterval" }).Value));
            Assert.Equal(300L, Convert.ToInt64(link.Bridge.GetAllParameters(new GetAllParametersRequest()).Values["HeartbeatInterval"]));
            Assert.Equal(BridgeErrorCode.Exception, link.Bridge.GetParameter(new GetParameterRequest { Name = "NoSuchSetting" }).ErrorCode);

            int before = dm.Heartbeats;
            Heartbeat.GetInstance().Start();
            try
            {
                for (int i = 0; i < 100 && dm.Heartbeats < before + 2; i++) Thread.Sleep(100);
                Assert.True(dm.Heartbeats >= before + 2, "no heartbeats");
            }
            finally
            {
                Heartbeat.GetInstance().Stop();
                Config.HeartbeatInterval = interval;
            }

            Assert.Equal(BridgeErrorCode.MissingParameter, link.Bridge.SetDataManagerAddress(new SetDataManagerAddressRequest { Ip = "127.0.0.2", Port = 0 }).ErrorCode);
            Assert.True(link.Bridge.SetDataManagerAddress(new SetDataManagerAddressRequest { Ip = "127.0.0.2", Port = 11030 }).Result);
            Assert.Equal("127.0.0.2", Config.DataServerIP);
            Assert.Equal(11030, Config.DataServerPort);
        }
    }
}
