using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Core.Tests;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.DB.Stat;
using quaravan.Core.Util.Checker;
using quaravan.Lexmark.Service;
using quaravan.PmBridge.GetFromPM;
using quaravan.PmBridge.GetFromPM.Data;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Lexmark.Tests
{
    /// <summary>
    /// The device app's JSON service as the DataManager starts it (plain HTTP) on a free loopback
    /// port, once for the tests of a class. Devices, users, jobs, queues and records are answered by
    /// the factories the DataManager registers, here in memory; the print server (PrinterManager) the
    /// device's queue belongs to is a listener on loopback that keeps the jobs released to it.
    /// </summary>
    public sealed class LexmarkFixture : IDisposable
    {
        public readonly int Port;
        internal readonly Fake<IDevice> Device;
        public readonly Dictionary<string, IUser> Users = new Dictionary<string, IUser>();
        public readonly Dictionary<string, IUser> Cards = new Dictionary<string, IUser>();
        public readonly List<Tuple<IUser, RecordData, RecordType>> Records = new List<Tuple<IUser, RecordData, RecordType>>();
        public readonly List<IJob> Deleted = new List<IJob>();
        public readonly PrintServer PrinterManager = new PrintServer();
        internal Fake<IJob> Job;
        public IEbxSession Session;
        public readonly List<IDevice> ReservedAt = new List<IDevice>();
        internal readonly Fake<IDeviceFactory> Devices = new Fake<IDeviceFactory>();
        internal readonly Fake<IProjectFactory> Projects = new Fake<IProjectFactory>();
        internal readonly Fake<OIDFactory> Oids = new Fake<OIDFactory>();
        internal readonly Fake<IQueueFactory> Queues = new Fake<IQueueFactory>();
        private readonly OID queueOid = new Fake<OID>().Object;

        public LexmarkFixture()
        {
            TestConfigFactory.Register();
            Port = FreePort();
            Config.LexmarkServicePort = Port;
            // The print server link runs unencrypted (registry setting): the tree holds no key.
            quaravan.PmBridge.Misc.Config.CryptDataPrinterManagerCommunication = false;
            int pmPort = FreePort();
            PrinterManager.Start(pmPort);

            // A Lexmark device the administrator gave a licence (the tests begin behind the licence
            // check), with one queue on the print server.
            OID deviceOid = new Fake<OID>().Object;
            Device = new Fake<IDevice>().Set("Oid", deviceOid).Set("UniqueIdentifier", "127.0.0.1").Set("IpAddress", "127.0.0.1")
                .Set("Type", DeviceType.Esf).Set("License", true).Set("QueueIds", new List<OID> { queueOid }).Set("EsfOrNull", new Fake<IEsf>().Object);
            Device.On("IsLicensedOrTrial", a => Installation.LicenseMode == Installation.Mode.Trial || Device.Object.License);
            IMonitor monitor = new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Set("Port", pmPort).Object;
            OID monitorOid = new Fake<OID>().Object;
            IQueue queue = new Fake<IQueue>().Set("Name", "lexmark-2nd-floor").Set("MonitorID", monitorOid).Object;

            Devices
                .On("FindByIpOrResolvedIp", a => (string)a[0] == "127.0.0.1" ? Device.Object : null)
                .On("FindByOID", a => ReferenceEquals(a[0], deviceOid) ? Device.Object : null);
            var users = new Fake<IUserFactory>()
                .On("FindByCardNumber", a => Cards.TryGetValue((string)a[0], out IUser u) ? u : null)
                .On("FindByPin", a => (string)a[0] == "1234" ? Users["anna"] : null)
                .On("FindByNameOrAliasOrUpn", a => Users.TryGetValue((string)a[0], out IUser u) ? u : null)
                .On("FindByOID", a => Users.Values.FirstOrDefault(u => ReferenceEquals(u.Oid, a[0])));
            var jobs = new Fake<IJobFactory>()
                .On("GetAllForUserAndQueues", a => Job != null && ReferenceEquals(a[0], Job.Object.UserOid) && ((List<OID>)a[1]).Any(q => ReferenceEquals(q, queueOid))
                    ? new List<IJob> { Job.Object } : new List<IJob>())
                .On("FindByJobId", a => Job != null && (string)a[0] == Job.Object.JobId ? Job.Object : null)
                .On("Delete", a =>
                {
                    if (a[0] is IJob one) { Deleted.Add(one); return true; }
                    Deleted.AddRange((List<IJob>)a[0]);
                    return (long)((List<IJob>)a[0]).Count;
                });
            var sessions = new Fake<IEbxSessionFactory>().On("GetOrCreateSession", a => Session)
                .On("GetDevicesWithReservedBudgetInternal", a => ReservedAt.ToList());
            var permissions = new Fake<IPermissionFactory>()
                .On("CheckUserEsfPermission", a => PermissionCheckerResult.OK)
                .On("HasUserEsfPermission", a => true);
            var records = new Fake<IRecordFactory>()
                .On("Create", a => { Records.Add(Tuple.Create((IUser)a[0], (RecordData)a[1], (RecordType)a[2])); return new Fake<IRecord>().Object; });
            // No domains are configured.
            var domains = new Fake<IDomainFactory>().On("GetAll", a => new List<IDomain>());
            DataBase.RegisterFactories(Oids.Object, new Fake<IActivityFactory>().Object, new Fake<ICardProfileFactory>().On("PrepareDefaultCardID", a => a[1]).Object, null, null, null,
                new Fake<IDepartmentFactory>().Object, Devices.Object, domains.Object, sessions.Object, null,
                new Fake<IEventLogFactory>().Object, jobs.Object, null, new Fake<IMonitorFactory>().On("FindByOID", a => ReferenceEquals(a[0], monitorOid) ? monitor : null).Object, null,
                permissions.Object, Projects.Object, Queues.On("FindByOID", a => ReferenceEquals(a[0], queueOid) ? queue : null).Object,
                records.Object, null, null, null, null, users.Object, null, new Fake<INotificationFactory>().Object, null, null, null, null,
                new Fake<IStatFactory>().Object, null, null, null, null, null, null, null, null);

            LexmarkService.GetInstance().Start();
            PrinterManager.WaitListening();
        }

        /// <summary>
        /// Fresh state for a test: anna (quota, card 4711, PIN 1234) with one held job of 3 pages, no
        /// records, nothing released, no card assignment or wrong logins on the device.
        /// </summary>
        public void Reset()
        {
            Config.CloudMode = false;
            Device.Set("QuickPrint", false).Set("CardAssign", false).Set("CardAssignId", null).Set("FailedAttemptsCount", 0);
            Users.Clear();
            Cards.Clear();
            ReservedAt.Clear();
            Records.Clear();
            Deleted.Clear();
            PrinterManager.Released.Clear();
            PrinterManager.DeletedIds.Clear();
            Session = new Fake<IEbxSession>().Object;
            IUser anna = User("anna", "4711", UserAccType.Quota, 0);
            Job = new Fake<IJob>().Set("Oid", new Fake<OID>().Object).Set("JobId", "A1B2C3D4").Set("UserOid", anna.Oid).Set("UserName", "anna")
                .Set("DocumentName", "report.pdf").Set("Pages", 3).Set("Copies", 1).Set("Format", PaperFormat.A4).Set("QueueId", queueOid);
            Job.On("CreatePrintObject", a =>
            {
                IPrint print = new Fake<IPrint>().Set("DeviceID", ((IDevice)a[0]).Oid).Set("PrintUserOid", ((IUser)a[1]).Oid)
                    .Set("PrintUserName", ((IUser)a[1]).Name).Set("Status", PrintJobStatus.Queued).Object;
                Job.Set("PrintOrNull", print);
                return print;
            }).On("RemovePrintObject", a => { Job.Set("PrintOrNull", null); return null; });
        }

        public IUser User(string name, string card, UserAccType accounting, int balance)
        {
            var fake = new Fake<IUser>();
            IUser user = fake.Set("Oid", new Fake<OID>().Object).Set("Name", name).Set("IsActivated", true).Set("AccountingType", accounting)
                .Set("Quota", new QuotaChecker.Quota()).Set("Balance", new Fake<IBalance>().Set("Value", balance).Object)
                .Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Object).Set("Teamprint", new Fake<ITeamprint>().Object)
                .Set("Ewb", new Fake<IUserEwbSettings>().Object).Set("ProjectSettings", new Fake<IProjectSettings>().Object).Object;
            fake.On("AddCardNumber", a => { Cards[(string)a[0]] = user; return true; });
            Users[name] = user;
            Cards[card] = user;
            return user;
        }

        /// <summary>Posts as the app on the device at 127.0.0.1 does and returns the JSON answer.</summary>
        public JObject Post(string operation, string body)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JObject.Parse(client.UploadString("http://127.0.0.1:" + Port + "/LexmarkService/" + operation, body));
            }
        }

        /// <summary>
        /// A free loopback port.
        /// </summary>
        private static int FreePort()
        {
            var random = new Random();
            while (true)
            {
                var listener = new TcpListener(IPAddress.Loopback, random.Next(20000, 32000));
                try
                {
                    listener.Start();
                    return ((IPEndPoint)listener.LocalEndpoint).Port;
                }
                catch (SocketException) { }
                finally { listener.Stop(); }
            }
        }

        public void Dispose()
        {
            LexmarkService.GetInstance().Stop();
            PrinterManager.Stop();
        }
    }

    /// <summary>The print server as the tests stand it in: keeps the jobs released and deleted on it, answers nothing else.</summary>
    public sealed class PrintServer : DataManagerRequestHandlerBase
    {
        public readonly List<ReleaseJobInfo> Released = new List<ReleaseJobInfo>();
        public readonly List<string> DeletedIds = new List<string>();
        private int port;

        public new void Start(int port)
        {
            this.port = port;
            base.Start(port);
        }

        /// <summary>The listener opens its port 3 s after Start; waits for it (at most 10 s).</summary>
        public void WaitListening()
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                try
                {
                    using (var probe = new TcpClient()) { probe.Connect(IPAddress.Loopback, port); return; }
                }
                catch (SocketException) { Thread.Sleep(200); }
            }
        }

        public override ReleaseJobsResponse OnReleaseJobs(ReleaseJobsRequest request) { lock (Released) Released.AddRange(request.Jobs); return new ReleaseJobsResponse { Result = true }; }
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
        public override PrepareJobsForCloudPrintResponse OnPrepareJobsForCloudPrint(PrepareJobsForCloudPrintRequest request) => throw new NotSupportedException();
        public override DeleteJobsResponse OnDeleteJobs(DeleteJobsRequest request) { lock (DeletedIds) DeletedIds.AddRange(request.IDs); return new DeleteJobsResponse { Result = true }; }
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
}
