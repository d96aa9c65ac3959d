using System;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Monitor;
using quaravan.ToolBox.Misc;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>The DataManager's side of the bridge as the test stands it in: records the new job, answers "move to the virtual queue".</summary>
    sealed class DataManagerSide : PrinterManagerRequestHandlerBase
    {
        public NewJobEventRequest NewJob;
        public string MoveTo;

        public override NewJobEventResponse OnNewJobEvent(NewJobEventRequest request)
        {
            NewJob = request;
            return new NewJobEventResponse { MoveToVirtualJobId = MoveTo };
        }

        public override void TryUpdateMonitorIpAddressAndHostname(string monitorOid, string ipAddress, string hostName) { }
        public override GetMonitoringPrinterListResponse OnGetMonitoringPrinterList(GetMonitoringPrinterListRequest request, string ipAddress) => throw new NotSupportedException();
        public override ReadyToPrintEbxDirectResponse OnReadyToPrintEbxDirect(ReadyToPrintEbxDirectRequest request) => throw new NotSupportedException();
        public override ReadyToPrintInstantResponse OnReadyToPrintInstant(ReadyToPrintInstantRequest request) => throw new NotSupportedException();
        public override SendHeartbeatResponse OnHeartbeat(SendHeartbeatRequest request) => throw new NotSupportedException();
        public override SetJobStatusResponse OnSetJobStatus(SetJobStatusRequest request) => throw new NotSupportedException();
        public override MonitorEventLogResponse OnMonitorEventLog(MonitorEventLogRequest reques, string ipAddress) => throw new NotSupportedException();
        public override PrintErrorResponse OnPrintError(PrintErrorRequest request) => throw new NotSupportedException();
        public override NewJobDoneResponse OnNewJobDone(NewJobDoneRequest request) => throw new NotSupportedException();
        public override SetHpJobIdResponse OnSetHpJobId(SetHpJobIdRequest request) => throw new NotSupportedException();
        public override SetHpGuidResponse OnSetHpGuid(SetHpGuidRequest request) => throw new NotSupportedException();
        public override RemoveHiddenAndPrintEbxDirectResponse OnRemoveHiddenAndPrintEbxDirect(RemoveHiddenAndPrintEbxDirectRequest request) => throw new NotSupportedException();
    }

    /// <summary>Jobs printed to a watched spooler queue (job 1).</summary>
    [Collection("DataManager")] // the DataManager address is one setting of the process
    public class SpoolerJobTests
    {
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

            int port = Spool.FreePort();
            var dataManager = new DataManagerSide { MoveTo = "V" + id };
            dataManager.Start(port);
            try
            {
                Config.ObjectId = "pm-test";
                Config.DataServerIP = "127.0.0.1";
                Config.DataServerPort = port;
                Config.ResolveSendingHost = false;
                Thread.Sleep(500); // the listener's thread starts late

                // What the PrinterManager does when the spooler signals the job ("<queue>\x02<id>").
                JobHandler.NewJobEventHandler(queue, QueueType.VirtualWinSpool, id);

                Assert.NotNull(dataManager.NewJob);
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
            finally
            {
                dataManager.Stop();
            }
        }
    }
}
