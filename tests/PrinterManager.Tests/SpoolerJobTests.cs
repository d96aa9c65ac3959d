using System;
using System.IO;
using System.Linq;
using System.Printing;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Monitor;
using quaravan.ToolBox.Misc;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>Jobs printed to a watched spooler queue (job 1).</summary>
    [Collection("DataManager")] // the DataManager address is one setting of the process
    public class SpoolerJobTests
    {
        readonly Link link;
        public SpoolerJobTests(Link link) { this.link = link; }

        [Fact]
        public void NewJobOfWatchedQueueIsReportedToTheDataManagerAndMovedAsAnswered()
        {
            Spool.Init();
            string queue = "Secure-" + Guid.NewGuid().ToString("N").Substring(0, 6);
            FolderSpooler.AddQueue(queue, "file:///tmp");
            int id = FolderSpooler.NewJob(queue, "report.pdf", "alice (client1)", 2);
            byte[] data = JobAnalysisTests.PclXlJob();
            File.WriteAllBytes(FolderSpooler.DataFile(id), data);
            FolderSpooler.SetStatus(id, System.Printing.PrintJobStatus.None, System.Printing.PrintJobStatus.Spooling);

            Config.SetJobCounter(19990101, "Date"); // the counters were last set on another day
            Config.SetJobCounter(7, "Day");
            int total = Config.JobCounter;
            var dataManager = link.Use();
            dataManager.MoveTo = "V" + id;
            // What the PrinterManager does when the spooler signals the job ("<queue>\x02<id>").
            JobHandler.NewJobEventHandler(queue, QueueType.Virtual, id);

            Assert.NotNull(dataManager.NewJob);
            Assert.Equal(total + 1, Config.JobCounter);
            Assert.Equal(1, Config.GetJobCounter("Day"));
            Assert.Equal(1, Config.GetJobCounter("Year"));
            Assert.Equal(queue, dataManager.NewJob.JobInfo.QueueName);
            Assert.Equal("alice", dataManager.NewJob.JobInfo.JobOwner);
            Assert.Equal(id, dataManager.NewJob.JobInfo.WinSpoolerID);
            Assert.Equal(2, dataManager.NewJob.JobInfo.Pages);
            Assert.Equal(data.Length, dataManager.NewJob.JobInfo.Size);

            // Moved to the virtual spool folder under the DataManager's id and gone from the queue.
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), "V" + id + ".SPL")));
            using (var q = new PrintQueue(new LocalPrintServer(), queue))
                Assert.Null(q.GetJob(id));
        }

        [Fact]
        public void JobIsDeletedPrintedDirectlyOrReadiedForInstantPrintAsTheDataManagerAnswers()
        {
            var dataManager = link.Use();
            var printer = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            printer.Start();
            try
            {
                string queue = "Direct-" + Guid.NewGuid().ToString("N").Substring(0, 6);
                FolderSpooler.AddQueue(queue, "socket://127.0.0.1:" + ((System.Net.IPEndPoint)printer.LocalEndpoint).Port);
                int deleted = FolderSpooler.NewJob(queue, "secret.pdf", "alice", 1), printed = FolderSpooler.NewJob(queue, "memo.pdf", "alice", 1);
                foreach (int id in new[] { deleted, printed })
                {
                    File.WriteAllBytes(FolderSpooler.DataFile(id), JobAnalysisTests.PclXlJob());
                    FolderSpooler.SetStatus(id, System.Printing.PrintJobStatus.None, System.Printing.PrintJobStatus.Spooling);
                }

                dataManager.Answer = new NewJobEventResponse { Delete = true };
                JobHandler.NewJobEventHandler(queue, QueueType.Direct, deleted);
                using (var q = new PrintQueue(new LocalPrintServer(), queue))
                    Assert.Null(q.GetJob(deleted));

                dataManager.Answer = new NewJobEventResponse { DirectPrintOk = true };
                JobHandler.NewJobEventHandler(queue, QueueType.Direct, printed);
                var accept = printer.AcceptTcpClientAsync();
                Assert.True(accept.Wait(20000), "the printer received nothing");
                using (var client = accept.Result)
                using (var ms = new MemoryStream())
                {
                    client.GetStream().CopyTo(ms);
                    Assert.Equal(JobAnalysisTests.PclXlJob(), ms.ToArray());
                }

                while (dataManager.Statuses.TryTake(out _)) { }
                int instant = FolderSpooler.NewJob(queue, "slides.pdf", "alice", 1);
                File.WriteAllBytes(FolderSpooler.DataFile(instant), JobAnalysisTests.PclXlJob());
                FolderSpooler.SetStatus(instant, System.Printing.PrintJobStatus.None, System.Printing.PrintJobStatus.Spooling);
                dataManager.Answer = new NewJobEventResponse { JobID = "I" + instant, InstantPrint = true };
                JobHandler.NewJobEventHandler(queue, QueueType.Direct, instant);
                Assert.Equal(JobAnalysisTests.PclXlJob(), File.ReadAllBytes(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), "I" + instant + ".SPL")));
                Assert.True(dataManager.Statuses.TryTake(out string ready, 20000));
                Assert.Equal("I" + instant + ":ReadyToPrintInstant", ready);
                Assert.True(dataManager.Statuses.TryTake(out string done, 20000));
                Assert.Equal("I" + instant + ":NewJobDone", done);
            }
            finally
            {
                dataManager.Answer = null;
                printer.Stop();
            }
        }
    }
}
