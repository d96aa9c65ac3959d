using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Printing;
using System.Reflection;
using System.Text;
using System.Threading;
using quaravan.Core.DB;
using quaravan.Core.PrinterManager;
using quaravan.PrinterManager.Monitor;
using quaravan.ToolBox.Misc;
using Xunit;
using DB = quaravan.Core.DB.DataBase;
using DmConfig = quaravan.Core.App.Config;
using Installation = quaravan.Core.App.Installation;
using PmConfig = quaravan.PrinterManager.Misc.Config;

namespace PrinterManager.Tests
{
    /// <summary>
    /// The DataManager's bridge handlers on their database, in a trial installation's state (no licence key
    /// exists: the test sets it), with this PrinterManager's monitor added on its first request and a Direct
    /// and a Virtual queue added on it as the console adds them, each a spooler queue.
    /// </summary>
    public sealed class TrialDataManager : IDisposable
    {
        readonly DataBase.Tests.DatabaseServerFixture database = new DataBase.Tests.DatabaseServerFixture();
        /// <summary>The Direct queue's printer: raw jobs go to its address on port 9100 (the DataManager's fixed raw port).</summary>
        internal readonly TcpListener Printer = new TcpListener(IPAddress.Parse("127.0.27.6"), 9100);
        internal IMonitor Monitor;
        internal IQueue Direct, Virtual;

        public TrialDataManager()
        {
            typeof(Installation).GetField("mode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Installation.GetInstance(), Installation.Mode.Trial);
            // A trial runs as Pro (Installation.InitAndCheck); the PrinterManager learns it from the heartbeat's answer.
            typeof(Installation).GetField("pro", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Installation.GetInstance(), true);
            PmConfig.ProVersion = true;
            DmConfig.DataManagerPort = Spool.FreePort();
            DmConfig.AddMonitorOnRequest = true;
            PrinterManagerRequestHandler.GetInstance().Start();
            Link.WaitListening(DmConfig.DataManagerPort);
            Printer.Start();
            foreach (var name in new[] { "alice", "bob" })
                DB.UserFactory.Create(name, UserCreatorType.INTERNAL).IsActivated = true;
            PrinterMonitor2.InitAndRun();
        }

        public void Dispose()
        {
            Printer.Stop();
            PrinterManagerRequestHandler.GetInstance().Stop();
            database.Dispose();
        }
    }

    /// <summary>Jobs spooled to the queues the DataManager has this PrinterManager monitor.</summary>
    [Collection("DataManager")]
    public class MonitoredQueueTests : IClassFixture<TrialDataManager>
    {
        readonly TrialDataManager dm;

        public MonitoredQueueTests(Link link, TrialDataManager dm)
        {
            this.dm = dm;
            PmConfig.DataServerIP = "127.0.0.1";
            PmConfig.DataServerPort = DmConfig.DataManagerPort;
            PmConfig.Port = link.PrinterManagerPort;
            if (dm.Monitor != null)
                return;
            PmConfig.ObjectId = "";
            new quaravan.PrinterManager.Net.DataManagerConnector().GetMonitoringPrinterList(true);
            dm.Monitor = DB.MonitorFactory.FindByOID(DB.Oid.Parse(PmConfig.ObjectId));
            dm.Direct = AddQueue(QueueType.Direct);
            dm.Virtual = AddQueue(QueueType.Virtual);
        }

        /// <summary>What the console's QueueDoAddQueue does for one name (a Direct queue prints raw to its printer's address, else through the spooler queue's port).</summary>
        IQueue AddQueue(QueueType type, string port = "file:///tmp", bool rawPrint = true)
        {
            string name = type + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            FolderSpooler.AddQueue(name, port);
            IQueue queue = DB.QueueFactory.Create(dm.Monitor, name, type);
            queue.DirectOrNull.AddFormat(PaperFormat.Unknown, 0, 0, 0, 0);
            queue.DirectOrNull.IpAddress = "127.0.27.6";
            queue.DirectOrNull.RawPrint = rawPrint;
            new PrinterManagerConnector(dm.Monitor.IpAddress, dm.Monitor.Port).ChangeMonitoring(new List<IQueue> { queue });
            return queue;
        }

        /// <summary>A client's job: spooled complete to the queue.</summary>
        static int Submit(IQueue queue, string owner, byte[] data, int pages)
        {
            int id = FolderSpooler.NewJob(queue.Name, "doc-" + owner, owner + " (pc1)", pages);
            File.WriteAllBytes(FolderSpooler.DataFile(id), data);
            FolderSpooler.SetStatus(id, System.Printing.PrintJobStatus.None, System.Printing.PrintJobStatus.Spooling);
            return id;
        }

        string Printed() => Encoding.ASCII.GetString(PrintedBytes());

        byte[] PrintedBytes()
        {
            var accept = dm.Printer.AcceptTcpClientAsync();
            Assert.True(accept.Wait(30000), "the printer received nothing");
            using (var client = accept.Result)
            using (var ms = new MemoryStream())
            {
                client.GetStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        static void WaitGone(IQueue queue, int id)
        {
            for (int i = 0; i < 300 && File.Exists(FolderSpooler.RecordFile(id)); i++) Thread.Sleep(100);
            Assert.False(File.Exists(FolderSpooler.RecordFile(id)), "job " + id + " still in " + queue.Name);
        }

        static byte[] TwoPagePdf()
        {
            var pdf = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
            pdf.AddPage(UglyToad.PdfPig.Content.PageSize.A4);
            pdf.AddPage(UglyToad.PdfPig.Content.PageSize.A4);
            return pdf.Build();
        }

        [Fact]
        public void ADirectQueuesJobIsReportedPrintedToItsPrinterAndBooked()
        {
            IUser alice = DB.UserFactory.FindByName("alice", true);
            byte[] pdf = TwoPagePdf();
            int id = Submit(dm.Direct, "alice", pdf, 2);

            Assert.Contains(Encoding.ASCII.GetString(pdf), Printed());
            WaitGone(dm.Direct, id);
            IRecord record = Assert.Single(DB.RecordFactory.FindForUser(alice, 0, 10, false));
            Assert.Equal("doc-alice", record.DocumentName);
            Assert.Equal(2, record.PrintPages);
            Assert.Empty(DB.JobFactory.FindAllForUser(alice, 0, 10));
        }

        /// <summary>An IppDirect queue: its IPP job is printed raw to its printer and booked.</summary>
        [Fact]
        public void AnIppDirectQueuesJobIsPrintedToItsPrinterAndBooked()
        {
            IUser carol = DB.UserFactory.Create("carol", UserCreatorType.INTERNAL);
            carol.IsActivated = true;
            IQueue queue = DB.QueueFactory.Create(dm.Monitor, "ipp-direct-" + Guid.NewGuid().ToString("N").Substring(0, 6), QueueType.IppDirect);
            queue.DirectOrNull.AddFormat(PaperFormat.Unknown, 0, 0, 0, 0);
            queue.DirectOrNull.IpAddress = "127.0.27.6";
            queue.DirectOrNull.RawPrint = true;
            new PrinterManagerConnector(dm.Monitor.IpAddress, dm.Monitor.Port).UpdateIppQueues();
            byte[] data = JobAnalysisTests.PclXlJob();

            JobHandler.ProcessNewIppJob(IppJobTests.Store(queue.Name, "carol", data, out string id));

            Assert.Contains("HP-PCL XL", Printed());
            IRecord record = Assert.Single(DB.RecordFactory.FindForUser(carol, 0, 10, false));
            Assert.Equal("slides", record.DocumentName);
            Assert.Equal(2, record.PrintPages);
        }

        [Fact]
        public void AVirtualQueuesJobIsHeldForItsUserAndPrintedWhenReleasedAnUnknownUsersJobIsDeleted()
        {
            IUser bob = DB.UserFactory.FindByName("bob", true);
            byte[] ps = Encoding.ASCII.GetBytes("\x1b%-12345X@PJL JOB NAME=\"memo\"\r\n@PJL ENTER LANGUAGE=POSTSCRIPT\r\n%!PS-Adobe-3.0\n%%Pages: 1\nshowpage\n\x1b%-12345X");
            int id = Submit(dm.Virtual, "bob", ps, 1);

            WaitGone(dm.Virtual, id);
            IJob held = Assert.Single(DB.JobFactory.FindAllForUser(bob, 0, 10));
            Assert.Equal(ps, File.ReadAllBytes(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), held.JobId + ".SPL")));
            Assert.True(new PrintQueue(new LocalPrintServer(), dm.Virtual.Name).IsPaused);

            // Released from the console to the Direct queue (QueueDoBatchMoveToQueue).
            Assert.True(new PrinterManagerConnector(dm.Monitor.IpAddress, dm.Monitor.Port).PrintAndAccountVirtualJobsToDirectQueue(new List<IJob> { held }, dm.Direct));
            Assert.Contains("%!PS-Adobe-3.0\n%%Pages: 1\nshowpage", Printed());
            Assert.NotEmpty(DB.RecordFactory.FindForUser(bob, 0, 10, false));

            int unknown = Submit(dm.Virtual, "mallory", ps, 1);
            WaitGone(dm.Virtual, unknown);
            Assert.Null(DB.UserFactory.FindByName("mallory", true));
            Assert.Empty(DB.JobFactory.GetAllForQueue(dm.Virtual));
        }

        /// <summary>
        /// A held PDF released to an Ebx device (what the console's QueueDoBatchPrintEb does) arrives unchanged
        /// inside its PJL wrapper, its bytes above 127 too.
        /// </summary>
        [Fact]
        public void AHeldPdfReleasedToAnEbxDeviceArrivesUnchangedInItsPjlWrapper()
        {
            IUser erin = DB.UserFactory.Create("erin", UserCreatorType.INTERNAL);
            erin.IsActivated = true;
            byte[] pdf = TwoPagePdf();
            Assert.Contains(pdf, b => b > 127);
            IQueue secure = AddQueue(QueueType.Virtual); // a released job stays in its queue (status Printed)
            WaitGone(secure, Submit(secure, "erin", pdf, 2));
            IJob held = Assert.Single(DB.JobFactory.FindAllForUser(erin, 0, 10));
            IDevice mfp = DB.DeviceFactory.Create("127.0.27.6", DeviceType.Ebx);
            held.CreatePrintObject(mfp, erin);

            new quaravan.Core.Util.Printing(mfp, erin).ReleaseJobs(new List<IJob> { held });

            byte[] pjl = Encoding.ASCII.GetBytes("\x1b%-12345X@PJL ENTER LANGUAGE=PDF\r\n"), uel = Encoding.ASCII.GetBytes("\x1b%-12345X");
            Assert.Equal(pjl.Concat(pdf).Concat(uel).ToArray(), PrintedBytes());
        }

        static string Log()
        {
            using (var log = new FileStream(quaravan.ToolBox.Logger.Log.CurrentLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(log).ReadToEnd();
        }

        /// <summary>
        /// A held job released to a Direct queue that does not print raw is handed to PrintJobMove.exe, which the
        /// PrinterManager starts by name (README: out/bin on PATH); a queue the spooler does not know gets nothing.
        /// </summary>
        [Fact]
        public void AJobMovedToADirectQueueWithoutRawPrintIsAddedAsTheMovedJobPrintedToItsPortAndBookedAnUnknownQueueGetsNothing()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "out", "bin", "PrintJobMove.exe")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "out", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            IUser dave = DB.UserFactory.Create("dave", UserCreatorType.INTERNAL);
            dave.IsActivated = true;
            IQueue direct = AddQueue(QueueType.Direct, "socket://127.0.27.6:9100", false);
            IQueue unknown = DB.QueueFactory.Create(dm.Monitor, "gone-" + Guid.NewGuid().ToString("N").Substring(0, 6), QueueType.Direct);
            unknown.DirectOrNull.RawPrint = false;
            byte[] ps = Encoding.ASCII.GetBytes("\x1b%-12345X@PJL JOB NAME=\"moved\"\r\n@PJL ENTER LANGUAGE=POSTSCRIPT\r\n%!PS-Adobe-3.0\n%%Pages: 1\nshowpage\n\x1b%-12345X");
            WaitGone(dm.Virtual, Submit(dm.Virtual, "dave", ps, 1));
            IJob held = Assert.Single(DB.JobFactory.FindAllForUser(dave, 0, 10));
            var connector = new PrinterManagerConnector(dm.Monitor.IpAddress, dm.Monitor.Port);

            Assert.True(connector.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob> { held }, unknown));
            Assert.Contains("Spool file copy process failed. - An exception occurred while creating the PrintQueue object. Printer name: '" + unknown.Name + "'", Log());
            Assert.Single(DB.JobFactory.FindAllForUser(dave, 0, 10));

            Assert.True(connector.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob> { held }, direct));
            Assert.Contains("%!PS-Adobe-3.0\n%%Pages: 1\nshowpage", Printed());
            Assert.Contains("job.Name=" + held.DocumentName + "_#JOBID#_" + held.JobId + " Queue: " + direct.Name, Log());
            IRecord record = Assert.Single(DB.RecordFactory.FindForUser(dave, 0, 10, false));
            Assert.Equal(held.DocumentName, record.DocumentName);
            Assert.Empty(DB.JobFactory.FindAllForUser(dave, 0, 10));
        }
    }
}
