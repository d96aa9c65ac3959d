using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.Util;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class ReleaseTests : IClassFixture<ReleaseTests.PrintServer>
    {
        /// <summary>The PrinterManager's listener as the release test stands it in: keeps the released jobs.</summary>
        internal sealed class PrinterManagerSide : DataManagerRequestHandlerBase
        {
            public readonly List<ReleaseJobInfo> Released = new List<ReleaseJobInfo>();
            public readonly List<string> Deleted = new List<string>();
            public override ReleaseJobsResponse OnReleaseJobs(ReleaseJobsRequest request) { Released.AddRange(request.Jobs); return new ReleaseJobsResponse { Result = true }; }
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
            public override PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request) => new PrepareJobsForCloudPrintResponse { Urls = request.Jobs.ConvertAll(j => j.JobID) };
            public override DeleteJobsResponse OnDeleteJobs(DeleteJobsRequest request) { Deleted.AddRange(request.IDs); return new DeleteJobsResponse { Result = true }; }
            public override CopyJobsToDirectQueueResponse OnCopyJobsToDirectQueue(CopyJobsToDirectQueueRequest request) => throw new NotSupportedException();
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

        /// <summary>One print server stand-in on a free loopback port for the class.</summary>
        public sealed class PrintServer : IDisposable
        {
            internal readonly int Port = PrinterManagerRequestTests.FreePort();
            internal readonly PrinterManagerSide Side = new PrinterManagerSide();

            public PrintServer()
            {
                quaravan.PmBridge.Misc.Config.CryptDataPrinterManagerCommunication = false;
                Side.Start(Port);
                // The listener's thread comes up late: wait until it accepts.
                var watch = Stopwatch.StartNew();
                while (true)
                {
                    try { using (new TcpClient("127.0.0.1", Port)) break; }
                    catch (SocketException) when (watch.Elapsed < TimeSpan.FromSeconds(10)) { Thread.Sleep(100); }
                }
            }

            public void Dispose() => Side.Stop();
        }

        private readonly PrintServer server;
        private readonly IMonitor monitor;

        public ReleaseTests(PrintServer server)
        {
            this.server = server;
            monitor = new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Set("Port", server.Port).Object;
            server.Side.Released.Clear();
        }

        /// <summary>A card reader's or a terminal's release to its EbxDirect target queue: the held job goes to the queue's device.</summary>
        [Theory]
        [InlineData("netcard")]
        [InlineData("dalvovia")]
        public void HeldJobsReleasedToAnEbxDirectTargetQueueGoToItsDevice(string via)
        {
            TestConfigFactory.Register();
            var targetOid = new Fake<OID>().Object;
            var held = new Fake<IQueue>().Set("MonitorID", new Fake<OID>().Object).Object;
            var target = new Fake<IQueue>().Set("Type", QueueType.EbxDirect).Set("TargetDeviceID", new Fake<OID>().Object).Object;
            var device = new Fake<IDevice>().Set("Type", DeviceType.Ebx).Set("IpAddress", "10.1.2.4").On("IsLicensedOrTrial", a => true).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;
            var print = new Fake<IPrint>().Object;
            var job = new Fake<IJob>().Set("JobId", "J5").Set("Copies", 1).Set("PrintOrNull", print).On("CreatePrintObject", a => print).Object;
            SchedulerTests.Register(
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => ReferenceEquals(a[0], targetOid) ? target : held).Object),
                ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => monitor).Object),
                ("deviceFactory", new Fake<IDeviceFactory>().On("FindByOID", a => device).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => (string)a[0] == "J5" ? job : null).Object),
                ("userFactory", new Fake<IUserFactory>().Object));

            if (via == "netcard")
                new NetcardPrinting(new Fake<INetcard>().Set("Targetqueue", targetOid).Object, anna).ReleaseJobs(new List<IJob> { job });
            else
                new DalvoViaPrinting(new Fake<quaravan.Core.DB.Terminal.IDalvoVia>().Set("TargetQueue", targetOid).Object, anna).ReleaseJobs(new List<IJob> { job });

            var released = Assert.Single(server.Side.Released);
            Assert.Equal("J5.SPL", released.FileName);
            Assert.Equal("10.1.2.4", released.DeviceIP);
        }

        [Fact]
        public void HeldJobsAreReleasedToTheirPrintServerWithTheUsersSettingsAndMarkedAsHandedOn()
        {
            TestConfigFactory.Register();
            var monitorOid = new Fake<OID>().Object;
            var queue = new Fake<IQueue>().Set("MonitorID", monitorOid).Object;
            var device = new Fake<IDevice>().Set("Type", DeviceType.Ebx).Set("IpAddress", "10.1.2.3").Set("UniqueIdentifier", "mfp1")
                .On("IsLicensedOrTrial", a => true).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;
            var print = new Fake<IPrint>().Set("SetCopies", 2).Set("SetColor", EbxRenderModes.GRAYSCALE).Object;
            var job = new Fake<IJob>().Set("JobId", "J9").Set("DocumentName", "report.pdf").Set("Copies", 1).Set("PrintOrNull", print)
                .Set("PjlHeaderType", PjlHeaderType.SolvimexEbx).Object;
            SchedulerTests.Register(
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => queue).Object),
                ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => monitor).Object),
                ("deviceFactory", new Fake<IDeviceFactory>().On("FindByOID", a => device).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => (string)a[0] == "J9" ? job : null).Object),
                ("userFactory", new Fake<IUserFactory>().Object));

            new Printing(device, anna).ReleaseJobs(new List<IJob> { job });

            // One request to the job's print server: the job's spool file, for the user, with
            // the copies and colour chosen at the device; the job is then with the PrinterManager.
            var released = Assert.Single(server.Side.Released);
            Assert.Equal("J9", released.JobID);
            Assert.Equal("J9.SPL", released.FileName);
            Assert.Equal("anna", released.NewUserLogin);
            Assert.Equal("10.1.2.3", released.DeviceIP);
            Assert.Equal("2", released.SetCopies);
            Assert.Equal(EbxRenderModes.GRAYSCALE, released.SetColor);
            Assert.Equal(PrintJobStatus.PrinterManager, print.Status);
        }

        [Fact]
        public void ACloudReleaseOverTwoPrintServersAnswersWithTheJobsOfBoth()
        {
            TestConfigFactory.Register();
            var second = new PrintServer();
            IMonitor other = new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Set("Port", second.Port).Object;
            OID here = new Fake<OID>().Object, there = new Fake<OID>().Object;
            var device = new Fake<IDevice>().Set("Type", DeviceType.Ebx).Set("IpAddress", "10.1.2.7").On("IsLicensedOrTrial", a => true).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;
            var jobs = new List<IJob>();
            foreach (var (id, queueId) in new[] { ("J1", here), ("J2", there) })
                jobs.Add(new Fake<IJob>().Set("JobId", id).Set("Copies", 1).Set("PrintOrNull", new Fake<IPrint>().Object).Set("QueueId", queueId).Object);
            SchedulerTests.Register(
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => new Fake<IQueue>().Set("MonitorID", a[0]).Object).Object),
                ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => a[0] == here ? monitor : other).Object),
                ("deviceFactory", new Fake<IDeviceFactory>().On("FindByOID", a => device).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => jobs.Find(j => j.JobId == (string)a[0])).Object),
                ("userFactory", new Fake<IUserFactory>().Object));
            quaravan.Core.App.Config.CloudMode = true;
            try
            {
                var result = new Printing(device, anna).ReleaseJobsEmbedded(jobs, out string error);

                Assert.Equal(new[] { "J1", "J2" }, result.Urls.ToArray());
            }
            finally
            {
                quaravan.Core.App.Config.CloudMode = false;
                second.Dispose();
            }
        }

        [Fact]
        public void AllHeldJobsReachAnOpenPrintingDeviceAlsoWhenItsSessionIsGone()
        {
            TestConfigFactory.Register();
            var queue = new Fake<IQueue>().Set("MonitorID", new Fake<OID>().Object).Object;
            var hp = new Fake<IHp>().Set("LoginType", EHpPanelLoginType.Embedded).Object;
            var device = new Fake<IDevice>().Set("Type", DeviceType.Hp).Set("ConnectionType", DeviceConnectionType.Cloud).Set("HpOrNull", hp)
                .Set("IpAddress", "10.1.2.6").On("IsLicensedOrTrial", a => true).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Set("Ewb", new Fake<IUserEwbSettings>().Object).Object;
            var jobs = new List<IJob>();
            foreach (string id in new[] { "J7", "J8" })
                jobs.Add(new Fake<IJob>().Set("JobId", id).Set("DocumentName", id + ".pdf").Set("Copies", 1).Set("PrintOrNull", new Fake<IPrint>().Object).Object);
            SchedulerTests.Register(
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => queue).Object),
                ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => monitor).Object),
                ("deviceFactory", new Fake<IDeviceFactory>().On("FindByOID", a => device).Object),
                ("ebxSessionFactory", new Fake<IEbxSessionFactory>().On("FindHpOkSession", a => new Fake<IEbxSession>().Object).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => jobs.Find(j => j.JobId == (string)a[0])).Object),
                ("userFactory", new Fake<IUserFactory>().Object));

            // The device's session is no longer found when the jobs are prepared.
            new Printing(device, anna).ReleaseJobs(jobs);

            Assert.Equal(new[] { "J7", "J8" }, server.Side.Released.ConvertAll(r => r.JobID).ToArray());
        }

        [Fact]
        public void ADirectRawJobLeavesTheDatabaseOnlyOnceItsPrintServerTookIt()
        {
            TestConfigFactory.Register();
            var direct = new Fake<IDirectQueue>().Set("IpAddress", "10.1.2.5").Object;
            var queue = new Fake<IQueue>().Set("MonitorID", new Fake<OID>().Object).Set("DirectOrNull", direct).Object;
            var job = new Fake<IJob>().Set("JobId", "J6").Set("SnmpAccountingStatus", SnmpAccountingStatus.None).Object;
            IMonitor current = new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Set("Port", PrinterManagerRequestTests.FreePort()).Object;
            var deleted = new List<object>();
            SchedulerTests.Register(
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => queue).Object),
                ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => current).Object),
                ("jobFactory", new Fake<IJobFactory>().On("FindByJobId", a => job).On("Delete", a => { deleted.Add(a[0]); return true; }).Object));
            var mode = typeof(Installation).GetField("mode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            object was = mode.GetValue(Installation.GetInstance());
            mode.SetValue(Installation.GetInstance(), Installation.Mode.Licensed);
            try
            {
                // No print server answers: the job stays held for a later release.
                Assert.ThrowsAny<Exception>(() => quaravan.Core.PrinterManager.PrinterManagerConnector.ReleaseJobDirectRawOrIppPrint(job));
                Assert.Empty(deleted);

                current = monitor;
                Assert.True(quaravan.Core.PrinterManager.PrinterManagerConnector.ReleaseJobDirectRawOrIppPrint(job));
                Assert.Equal("J6", Assert.Single(server.Side.Released).JobID);
                Assert.Same(job, Assert.Single(deleted));
            }
            finally
            {
                mode.SetValue(Installation.GetInstance(), was);
            }
        }

        [Fact]
        public void DeletedJobsLeaveTheirPrintServerAndTheDatabaseAndAreBookedAsSavedPaper()
        {
            TestConfigFactory.Register();
            var queue = new Fake<IQueue>().Set("Name", "follow-me").Set("MonitorID", new Fake<OID>().Object).Object;
            var anna = new Fake<IUser>().Set("Name", "anna").Object;
            var job = new Fake<IJob>().Set("JobId", "J4").Set("DocumentName", "draft.pdf").Set("Pages", 7).Set("Duplex", true).Object;
            var records = new List<(RecordType type, RecordData data)>();
            object deleted = null;
            SchedulerTests.Register(
                ("queueFactory", new Fake<IQueueFactory>().On("FindByOID", a => queue).Object),
                ("monitorFactory", new Fake<IMonitorFactory>().On("FindByOID", a => monitor).Object),
                ("userFactory", new Fake<IUserFactory>().On("FindByOID", a => anna).Object),
                ("recordFactory", new Fake<IRecordFactory>().On("Create", a => { records.Add(((RecordType)a[2], (RecordData)a[1])); return null; }).Object),
                ("jobFactory", new Fake<IJobFactory>().On("Delete", a => { deleted = a[0]; return a[0] is List<IJob> ? (object)1L : true; }).Object),
                ("eventLogFactory", new Fake<IEventLogFactory>().Object));

            new JobRemover().DeleteJobsUserportal(new List<IJob> { job }, EcoReason.DeletedByUser);

            // The print server drops the spool file; the 7 duplex pages not printed save 4 sheets.
            Assert.Equal(new[] { "J4" }, server.Side.Deleted.ToArray());
            var record = Assert.Single(records);
            Assert.Equal(RecordType.Eco, record.type);
            Assert.Equal(4, record.data.EcoPages);
            Assert.Equal(EcoReason.DeletedByUser, record.data.Reason);
            Assert.Equal("anna", record.data.Username);
            Assert.Same(job, Assert.Single((List<IJob>)deleted));
        }
    }
}
