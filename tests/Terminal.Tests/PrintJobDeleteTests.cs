using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DraroRa;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.PmBridge.GetFromDM;
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.ToolBox.Misc;
using Xunit;
using TerminalClient = DalvoViaTerminal.DalvoViaTerminal;

namespace Terminal.Tests
{
    /// <summary>
    /// The printer manager's bridge listener on a free loopback port, recording the delete requests
    /// it gets.
    /// </summary>
    public sealed class PrinterManagerFixture : DataManagerRequestHandlerBase, IDisposable
    {
        public readonly int Port;
        public readonly List<string> Deleted = new List<string>();

        public PrinterManagerFixture()
        {
            quaravan.PmBridge.Misc.Config.CryptDataPrinterManagerCommunication = false; // the tree holds no key
            for (Port = 20000 + new Random().Next(10000); ; Port++)
            {
                try { TcpListener probe = new TcpListener(IPAddress.Loopback, Port); probe.Start(); probe.Stop(); break; }
                catch (SocketException) { }
            }
            Start(Port);
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                try { using (new TcpClient("127.0.0.1", Port)) break; }
                catch (SocketException) when (watch.Elapsed < TimeSpan.FromSeconds(15)) { Thread.Sleep(100); }
            }
        }

        public void Dispose() { Stop(); }

        public override CopyJobsToDirectQueueResponse OnCopyJobsToDirectQueue(CopyJobsToDirectQueueRequest request) => throw new NotSupportedException();
        public override DeleteJobsResponse OnDeleteJobs(DeleteJobsRequest request) { lock (Deleted) Deleted.AddRange(request.IDs); return new DeleteJobsResponse { Result = true }; }
        public override GetQueueListResponse OnGetQueueList(GetQueueListRequest request) => throw new NotSupportedException();
        public override ChangeMonitoringResponse OnChangeMonitoring(ChangeMonitoringRequest request) => throw new NotSupportedException();
        public override TestIppResponse OnTestIpp(TestIppRequest request) => throw new NotSupportedException();
        public override IppServerHealthStatusResponse OnIppServerHealthStatus(IppServerHealthStatusRequest request) => throw new NotSupportedException();
        public override StopMonitoringResponse OnStopMonitoring(StopMonitoringRequest request) => throw new NotSupportedException();
        public override ChangePortResponse OnChangePort(ChangePortRequest request) => throw new NotSupportedException();
        public override UpdateTimeZoneResponse OnUpdateTimeZone(UpdateTimeZoneRequest request) => throw new NotSupportedException();
        public override RestartPMResponse OnRestartPM(RestartPMRequest request) => throw new NotSupportedException();
        public override ChangeIppSettingResponse OnChangeIppSetting(ChangeIppSettingRequest request) => throw new NotSupportedException();
        public override SetDataManagerAddressResponse OnSetDataManagerAddress(SetDataManagerAddressRequest request) => throw new NotSupportedException();
        public override ReleaseJobsResponse OnReleaseJobs(ReleaseJobsRequest request) => throw new NotSupportedException();
        public override PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request) => throw new NotSupportedException();
        public override GetIpsForQueuesResponse OnGetIpsForQueues(GetIpsForQueuesRequest request) => throw new NotSupportedException();
        public override ResumeDirectJobResponse OnResumeDirectJob(ResumeDirectJobRequest request) => throw new NotSupportedException();
        public override MoveDirectJobToVirualQueueResponse OnMoveDirectJobToVirualQueue(MoveDirectJobToVirualQueueRequest request) => throw new NotSupportedException();
        public override CancelDirectJobResponse OnCancelDirectJob(CancelDirectJobRequest request) => throw new NotSupportedException();
        public override UpdateIppQueuesResponse OnUpdateIppQueues(UpdateIppQueuesRequest request) => throw new NotSupportedException();
        public override GetParameterResponse OnGetParameter(GetParameterRequest request) => throw new NotSupportedException();
        public override SetParameterResponse OnSetParameter(SetParameterRequest request) => throw new NotSupportedException();
        public override GetAllParametersResponse OnGetAllParameters(GetAllParametersRequest request) => throw new NotSupportedException();
        public override SearchIppDevicesResponse OnSearchIppDevices(SearchIppDevicesRequest request) => throw new NotSupportedException();
        public override GetServerAnalyserStringsResponse OnGetServerAnalyserStrings(GetServerAnalyserStringsRequest request) => throw new NotSupportedException();
        public override ShutdownResponse OnShutdown(ShutdownRequest request) => throw new NotSupportedException();
        public override GetIppCertificateResponse OnGetIppCertificate(GetIppCertificateRequest request) => throw new NotSupportedException();
        public override SetStartupInfoResponse OnSetStartupInfo(SetStartupInfoRequest request) => throw new NotSupportedException();
        public override PatchMoveToSmallBusinessResponse OnPatchMoveToSmallBusiness(PatchMoveToSmallBusinessRequest request) => throw new NotSupportedException();
    }

    [Collection("Config")]
    public class PrintJobDeleteTests : IClassFixture<TerminalServerFixture>, IClassFixture<PrinterManagerFixture>
    {
        private readonly TerminalServerFixture server;
        private readonly PrinterManagerFixture printerManager;

        public PrintJobDeleteTests(TerminalServerFixture server, PrinterManagerFixture printerManager)
        {
            this.server = server;
            this.printerManager = printerManager;
            server.Register();
        }

        [Fact]
        public void HeldJobsDeletedAtTheTerminalAreDeletedAtThePrinterManagerAndInTheDatabase()
        {
            // (Releasing goes the same way, but the printer manager connector refuses it in demo
            // mode, which an installation without licence here may be in.)
            IUser user = server.AddUser("hans", "7007", 500);
            server.AddJob(user, "j7", PaperFormat.A4, 2, 0);
            server.AddJob(user, "j8", PaperFormat.A4, 1, 0);
            server.AddJob(user, "j9", PaperFormat.A4, 1, 0);
            OID held = new Fake<OID>().Object, monitorOid = new Fake<OID>().Object;
            IMonitor monitor = new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Set("Port", printerManager.Port).Object;
            IQueue secure = new Fake<IQueue>().Set("Oid", held).Set("Name", "secure").Set("MonitorID", monitorOid).Object;
            server.Jobs.ForEach(j => j.QueueId = held);
            List<IJob> deleted = new List<IJob>();
            TerminalServerFixture.Set("MonitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => a[0] == monitorOid ? monitor : null).Object);
            TerminalServerFixture.Set("QueueFactory", new Fake<IQueueFactory>().On("FindByOID", a => a[0] == held ? secure : null).Object);
            TerminalServerFixture.Set("RecordFactory", new Fake<IRecordFactory>().Object);
            TerminalServerFixture.Set("JobFactory", new Fake<IJobFactory>()
                .On("GetAllForUserAndQueues", a => server.Jobs.FindAll(j => j.UserOid == a[0]))
                .On("Delete", a => { deleted.AddRange((List<IJob>)a[0]); server.Jobs.RemoveAll(j => deleted.Any(d => ReferenceEquals(d, j))); return (long)deleted.Count; }).Object);
            using (TerminalClient terminal = new TerminalClient("127.0.0.1", server.Port))
            {
                terminal.LoginTerminal("SN-8");
                server.Terminals["127.0.0.1"].IsActivated = true;
                terminal.LoginCard("7007");

                DeletePrintJobRequest delete = new DeletePrintJobRequest();
                delete.JobIds.Add("j7");
                delete.JobIds.Add("j9");
                Assert.Equal(DeletePrintJobResult.Ok, terminal.Client.deletePrintJob(delete).Result);
                Assert.Equal(new[] { "j7", "j9" }, printerManager.Deleted);
                Assert.Equal(new[] { "j7", "j9" }, deleted.Select(j => j.JobId));
                Assert.Equal(new[] { "j8" }, terminal.Jobs().PrintJobs.Select(j => j.JobId));
            }
        }
    }
}
