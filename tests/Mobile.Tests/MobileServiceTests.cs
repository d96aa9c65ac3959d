using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Core.Tests;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.NestedBson;
using quaravan.Core.Util.Checker;
using quaravan.Mobile.Service;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Mobile.Tests
{
    /// <summary>
    /// The phone app's JSON service as the DataManager starts it in Azure mode (plain HTTP), and the
    /// PrinterManager behind the held queues, both once for the class on free loopback ports.
    /// </summary>
    public sealed class MobileServer : IDisposable
    {
        public readonly int Port;
        internal readonly PrinterManagerSide PrinterManager = new PrinterManagerSide();

        public MobileServer()
        {
            TestConfigFactory.Register();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Config.MobileServicePort = Port;
            MobileService.GetInstance().Start();
        }

        public void Dispose()
        {
            MobileService.GetInstance().Stop();
            PrinterManager.Dispose();
        }
    }

    /// <summary>
    /// The test calls the service as the app does. The database is answered by the factories the
    /// DataManager registers, here in memory: user anna, her held job J1 in the queue "Secure"
    /// (monitored by the PrinterManager above) and the mobile release "Lobby" (release code r1)
    /// whose target queue "Floor2" prints locally on the device "floor2-mfp".
    /// </summary>
    [Collection("Config")]
    public class MobileServiceTests : IClassFixture<MobileServer>
    {
        private readonly MobileServer server;
        private readonly Fake<IUser> anna;
        private readonly Fake<IMobileRelease> lobby;
        private readonly Fake<IJob> job;
        private readonly Fake<IQueue> floor2;
        private readonly Dictionary<string, IQueue> queues = new Dictionary<string, IQueue>();
        private readonly List<IJob> deletedFromDb = new List<IJob>();
        private bool printPermission = true;

        /// <summary>An id as the database hands them out.</summary>
        private sealed class Id : OID
        {
            private readonly string value;
            public Id(string value) { this.value = value; }
            public bool IsNull => false;
            public byte[] ToByteArray() => Encoding.ASCII.GetBytes(value);
            public bool Equals(OID other) => other is Id && ((Id)other).value == value;
            public override bool Equals(object other) => Equals(other as OID);
            public override int GetHashCode() => value.GetHashCode();
            public override string ToString() => value;
        }

        public MobileServiceTests(MobileServer server)
        {
            this.server = server;
            TestConfigFactory.Register();
            lock (server.PrinterManager.Released) server.PrinterManager.Released.Clear();
            lock (server.PrinterManager.Deleted) server.PrinterManager.Deleted.Clear();

            anna = new Fake<IUser>().Set("Oid", new Id("u1")).Set("Name", "anna").Set("IsActivated", true).Set("AccountingType", UserAccType.Quota)
                .Set("Quota", new QuotaChecker.Quota()).Set("Balance", new Fake<IBalance>().Object).Set("Ewb", new Fake<IUserEwbSettings>().Object)
                .Set("Login", new Fake<ILogin>().Set("Type", LoginType.Internal).Set("Password", "secret").Object)
                .Set("ProjectSettings", new Fake<IProjectSettings>().Object);
            var device = new Fake<IDevice>().Set("Oid", new Id("d1")).Set("UniqueIdentifier", "floor2-mfp").Set("IpAddress", "127.0.0.1").Set("License", true);
            device.On("IsLicensedOrTrial", a => device.Object.License);
            var a4 = new Fake<IDirectQueuePrice>().Set("BlackSimplex", 10).Set("ColorSimplex", 50).Object;
            floor2 = new Fake<IQueue>().Set("Oid", new Id("q2")).Set("Name", "Floor2").Set("Type", QueueType.LocalDirect).Set("TargetDeviceID", new Id("d1"))
                .Set("DirectOrNull", new Fake<IDirectQueue>().Set("Prices", new SortedList<PaperFormat, IDirectQueuePrice> { { PaperFormat.A4, a4 } }).Object);
            queues["q1"] = new Fake<IQueue>().Set("Oid", new Id("q1")).Set("Name", "Secure").Set("Type", QueueType.Virtual).Set("MonitorID", new Id("m1")).Object;
            queues["q2"] = floor2.Object;
            IMonitor monitor = new Fake<IMonitor>().Set("IpAddress", "127.0.0.1").Set("Port", server.PrinterManager.Port).Object;
            lobby = new Fake<IMobileRelease>().Set("Oid", new Id("r1")).Set("Name", "Lobby").Set("Targetqueue", new Id("q2"))
                .Set("Virtualqueues", new List<OID> { new Id("q1") });

            job = new Fake<IJob>().Set("Oid", new Id("j1")).Set("JobId", "J1").Set("DocumentName", "report.pdf").Set("QueueId", new Id("q1"))
                .Set("UserOid", new Id("u1")).Set("Pages", 2).Set("Copies", 1).Set("Format", PaperFormat.A4);
            job.On("CreatePrintObject", a =>
            {
                var print = new Fake<IPrint>();
                print.On("SetDevice", d => { print.Set("DeviceID", ((IDevice)d[0]).Oid); return null; });
                job.Set("PrintOrNull", print.Object);
                return print.Object;
            }).On("RemovePrintObject", a => { job.Set("PrintOrNull", null); return null; });

            Func<object[], IUser> byName = a => "anna".Equals(a[0]) ? anna.Object : null;
            var users = new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", byName).On("FindByName", byName).On("FindByAlias", byName);
            var jobs = new Fake<IJobFactory>().On("FindByJobId", a => "J1".Equals(a[0]) ? job.Object : null)
                .On("GetAllForUserAndQueues", a => ((List<OID>)a[1]).Contains(new Id("q1")) ? new List<IJob> { job.Object } : new List<IJob>())
                .On("Delete", a => { deletedFromDb.AddRange((List<IJob>)a[0]); return 1L; });
            var releases = new Fake<IMobileReleaseFactory>().On("FindByOID", a => lobby.Object.Oid.Equals(a[0]) ? lobby.Object : null)
                .On("GetAllForMobileService", a => new List<IMobileRelease> { lobby.Object });
            var queueFactory = new Fake<IQueueFactory>().On("FindByOID", a => a[0] != null && queues.ContainsKey(a[0].ToString()) ? queues[a[0].ToString()] : null)
                .On("GetAll", a => queues.Values.ToList());
            var permissions = new Fake<IPermissionFactory>().On("HasUserDirectPrintPermissions", a => printPermission);
            DataBase.RegisterFactories(new Fake<OIDFactory>().On("Parse", a => new Id((string)a[0])).Object, null, null, null, null, null, null,
                new Fake<IDeviceFactory>().On("FindByOID", a => device.Object.Oid.Equals(a[0]) ? device.Object : null).Object,
                new Fake<IDomainFactory>().On("GetAll", a => new List<IDomain>()).Object,
                new Fake<IEbxSessionFactory>().On("GetOrCreateSession", a => new Fake<IEbxSession>().Object).Object, null, null,
                jobs.Object, releases.Object, new Fake<IMonitorFactory>().On("FindByOID", a => new Id("m1").Equals(a[0]) ? monitor : null).Object, null,
                permissions.Object, null, queueFactory.Object, null, null, null, null, null,
                users.Object, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
        }

        private string Get(string operation)
        {
            using (var client = new WebClient())
            {
                return client.DownloadString("http://127.0.0.1:" + server.Port + "/MobileService/" + operation);
            }
        }

        private JObject Post(string operation, string body)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JObject.Parse(client.UploadString("http://127.0.0.1:" + server.Port + "/MobileService/" + operation, body));
            }
        }

        private JObject Release(string releaseCode) =>
            Post("ReleaseJobs?username=anna&deviceId=" + releaseCode + "&projectId=&subprojectName=", "[{\"JobId\":\"J1\"}]");

        [Fact]
        public void Login_RightPasswordAuthenticates_WrongPasswordIsRefused()
        {
            string answer = Get("GetUser?username=anna&password=secret");
            Assert.Contains("\"Authenticated\":true", answer);
            Assert.Contains("\"Username\":\"anna\"", answer);

            Assert.Contains("\"Authenticated\":false", Get("GetUser?username=anna&password=wrong"));
        }

        // The app's main path: the user lists her held jobs for the release she scanned and releases
        // one there; the job goes to the PrinterManager holding it, addressed to the device of the
        // release's target queue.
        [Fact]
        public void ListedJobIsReleasedByTheReleaseCodeToItsTargetQueuesDevice()
        {
            var listed = JObject.Parse(Get("GetJobs?username=anna&deviceId=r1"));
            Assert.Equal("J1", (string)listed["Jobs"].Single()["JobId"]);
            Assert.Equal(2, (int)listed["Jobs"].Single()["Pages"]);

            var answer = Release("r1");

            Assert.Equal("Ok", (string)answer["ResponseString"]);
            var released = server.PrinterManager.Released.Single();
            Assert.Equal("J1", released.JobID);
            Assert.Equal("J1.SPL", released.FileName);
            Assert.Equal("127.0.0.1", released.DeviceIP);
            Assert.Equal("anna", released.NewUserLogin);
        }

        // A release the checks refuse answers "Error" with the code of the product's exception kind
        // (MobileReleaseErrorType), and nothing reaches the PrinterManager; a job prepared for the
        // release loses its print object again, so it stays held.
        [Fact]
        public void RefusedReleaseAnswersTheErrorKindAndReleasesNothing()
        {
            anna.Set("AccountingType", UserAccType.Balance).Set("Balance", new Fake<IBalance>().Set("Value", 15).Object);
            var answer = Release("r1");
            Assert.Equal("Error", (string)answer["ResponseString"]);
            Assert.Equal(6, (int)answer["ErrorCode"]); // NotEnoughBalance: 2 pages at 10 cost 20
            Assert.Null(job.Object.PrintOrNull);

            printPermission = false;
            Assert.Equal(4, (int)Release("r1")["ErrorCode"]); // NoPermission

            queues.Remove("q2");
            Assert.Equal(1, (int)Release("r1")["ErrorCode"]); // System: the target queue is gone

            lobby.Set("Targetqueue", null);
            Assert.Equal(1, (int)Release("r1")["ErrorCode"]); // System: no target queue configured

            Assert.Empty(server.PrinterManager.Released);
        }
    }
}
