using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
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
        public int Port;
        internal readonly PrinterManagerSide PrinterManager = new PrinterManagerSide();

        public MobileServer()
        {
            TestConfigFactory.Register();
            Config.MobileServicePort = Port = FreePort();
            MobileService.GetInstance().Start();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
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
    /// whose target queue "Floor2" (EbxDirect) releases on the device "floor2-mfp".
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
        private readonly List<object[]> uploaded = new List<object[]>();
        private volatile bool uploadDone;
        private bool printPermission = true;
        private IDepartment department;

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
            var device = new Fake<IDevice>().Set("Oid", new Id("d1")).Set("UniqueIdentifier", "floor2-mfp").Set("IpAddress", "127.0.0.1").Set("License", true)
                .Set("Prices", new Fake<IPrices>().Set("BlackSmall", 10).Set("FullColorSmall", 50).Object);
            device.On("IsLicensedOrTrial", a => device.Object.License);
            var a4 = new Fake<IDirectQueuePrice>().Set("BlackSimplex", 10).Set("ColorSimplex", 50).Object;
            floor2 = new Fake<IQueue>().Set("Oid", new Id("q2")).Set("Name", "Floor2").Set("Type", QueueType.EbxDirect).Set("TargetDeviceID", new Id("d1"))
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
            var users = new Fake<IUserFactory>().On("FindByNameOrAliasOrUpn", byName).On("FindByName", byName).On("FindByAlias", byName)
                .On("FindByPin", a => "1234".Equals(a[0]) ? anna.Object : null);
            var design = new Fake<ISubproject>().Set("Name", "Design").Object;
            var apollo = new Fake<IProject>().Set("Oid", new Id("p1")).Set("Name", "Apollo").Set("Global", true)
                .Set("Subprojects", new List<ISubproject> { design }).On("SubprojectCount", a => 1L).Object;
            var projects = new Fake<IProjectFactory>().On("FindByOID", a => apollo.Oid.Equals(a[0]) ? apollo : null)
                .On("GetUserAndGlobal", a => new List<IProject> { apollo });
            var jobs = new Fake<IJobFactory>().On("FindByJobId", a => "J1".Equals(a[0]) ? job.Object : null)
                .On("GetAllForUserAndQueues", a => ((List<OID>)a[1]).Contains(new Id("q1")) ? new List<IJob> { job.Object } : new List<IJob>())
                .On("Delete", a => { if (a[0] is IJob) return uploadDone = true; deletedFromDb.AddRange((List<IJob>)a[0]); return 1L; })
                .On("CreateHidden", a => new Fake<IJob>().Set("JobId", "H1").Object)
                .On("Create", a => { uploaded.Add(a); return new Fake<IJob>().Set("JobId", "U1").Object; });
            var releases = new Fake<IMobileReleaseFactory>().On("FindByOID", a => lobby.Object.Oid.Equals(a[0]) ? lobby.Object : null)
                .On("GetAllForMobileService", a => new List<IMobileRelease> { lobby.Object });
            var queueFactory = new Fake<IQueueFactory>().On("FindByOID", a => a[0] != null && queues.ContainsKey(a[0].ToString()) ? queues[a[0].ToString()] : null)
                .On("GetAll", a => queues.Values.ToList());
            var permissions = new Fake<IPermissionFactory>().On("HasUserDirectPrintPermissions", a => printPermission).On("HasUserEbxPermission", a => printPermission);
            DataBase.RegisterFactories(new Fake<OIDFactory>().On("Parse", a => new Id((string)a[0])).Object, null, null, null, null, null,
                new Fake<IDepartmentFactory>().On("FindByOID", a => department).Object,
                new Fake<IDeviceFactory>().On("FindByOID", a => device.Object.Oid.Equals(a[0]) ? device.Object : null).Object,
                new Fake<IDomainFactory>().On("GetAll", a => new List<IDomain>()).Object,
                new Fake<IEbxSessionFactory>().On("GetOrCreateSession", a => new Fake<IEbxSession>().Object).On("GetDevicesWithReservedBudgetInternal", a => new List<IDevice>()).Object, null, null,
                jobs.Object, releases.Object, new Fake<IMonitorFactory>().Set("LocalHostIp", "127.0.0.1").On("FindByOID", a => new Id("m1").Equals(a[0]) ? monitor : null).Object, null,
                permissions.Object, projects.Object, queueFactory.Object, null, null, null, null, null,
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

        /// <summary>A one-page A4 PDF.</summary>
        private static byte[] Pdf()
        {
            var pdfText = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            foreach (string obj in new[] { "<</Type/Catalog/Pages 2 0 R>>", "<</Type/Pages/Kids[3 0 R]/Count 1>>", "<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]>>" })
            {
                offsets.Add(pdfText.Length);
                pdfText.Append(offsets.Count + " 0 obj" + obj + "endobj\n");
            }
            int xref = pdfText.Length;
            pdfText.Append("xref\n0 4\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            pdfText.Append("trailer<</Size 4/Root 1 0 R>>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdfText.ToString());
        }

        private JObject Release(string releaseCode) =>
            Post("ReleaseJobs?username=anna&deviceId=" + releaseCode + "&projectId=&subprojectName=", "[{\"JobId\":\"J1\"}]");

        [Fact]
        public void Login_RightPasswordOrAllowedPinAuthenticates_OthersAreRefused()
        {
            string answer = Get("GetUser?username=anna&password=secret");
            Assert.Contains("\"Authenticated\":true", answer);
            Assert.Contains("\"Username\":\"anna\"", answer);

            Assert.Contains("\"Authenticated\":false", Get("GetUser?username=anna&password=wrong"));

            // The PIN counts only where the server allows PIN login and the user's PIN may be used on the phone.
            Assert.Contains("\"Authenticated\":false", Get("GetUserByPin?pin=1234"));
            Config.MobileAllowPinLogin = true;
            Assert.Contains("\"Authenticated\":false", Get("GetUserByPin?pin=1234"));
            anna.Set("AllowMobilePinLogin", true);
            Assert.Contains("\"Username\":\"anna\"", Get("GetUserByPin?pin=1234"));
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

        // A user paying from her balance sees it with the list, and each job's price at the target
        // queue's rates, in colour as spooled and in mono.
        [Fact]
        public void BalanceUserSeesHerBalanceAndEachJobsPriceAtTheTargetQueue()
        {
            floor2.Set("Type", QueueType.IppDirect); // a direct queue's own rates
            anna.Set("AccountingType", UserAccType.Balance).Set("Balance", new Fake<IBalance>().Set("Value", 15).Object);
            job.Set("Color", true).Set("PagesBw", 1).Set("PagesColor", 1);

            var listed = JObject.Parse(Get("GetJobs?username=anna&deviceId=r1"));

            Assert.Equal(15, (long)listed["Balance"]);
            var priced = listed["Jobs"].Single();
            Assert.True((bool)priced["HasPrice"]);
            Assert.Equal(10 + 50, (long)priced["ColorPrice"]);
            Assert.Equal(2 * 10, (long)priced["MonoPrice"]);
        }

        // A release the checks refuse answers "Error" with the code of the product's exception kind
        // (MobileReleaseErrorType), and nothing reaches the PrinterManager; a job prepared for the
        // release loses its print object again, so it stays held.
        [Fact]
        public void RefusedReleaseAnswersTheErrorKindAndReleasesNothing()
        {
            floor2.Set("Type", QueueType.IppDirect);
            anna.Set("AccountingType", UserAccType.Balance).Set("Balance", new Fake<IBalance>().Set("Value", 15).Object);
            var answer = Release("r1");
            Assert.Equal("Error", (string)answer["ResponseString"]);
            Assert.Equal(6, (int)answer["ErrorCode"]); // NotEnoughBalance: 2 pages at 10 cost 20
            Assert.Null(job.Object.PrintOrNull);

            // Quota first, then balance: neither the department's 1 page nor the balance covers the job.
            anna.Set("AccountingType", UserAccType.QuotaAndBalance);
            department = new Fake<IDepartment>().Set("UseQuota", true).Set("Quota", new QuotaChecker.Quota { Total = 1 }).Object;
            Assert.Equal(8, (int)Release("r1")["ErrorCode"]); // NotEnoughQuotaAndBalance

            printPermission = false;
            Assert.Equal(4, (int)Release("r1")["ErrorCode"]); // NoPermission

            queues.Remove("q2");
            Assert.Equal(1, (int)Release("r1")["ErrorCode"]); // System: the target queue is gone

            lobby.Set("Targetqueue", null);
            Assert.Equal(1, (int)Release("r1")["ErrorCode"]); // System: no target queue configured

            Assert.Empty(server.PrinterManager.Released);
        }

        // A release to the target queue's device with nothing changed on the phone is priced at the
        // device's rates for the job as spooled: its own copies, its colour pages in colour. The
        // balance must cover that (prices apply in the Pro version, set here).
        [Fact]
        public void DeviceReleaseWithoutChangesIsPricedAtTheJobsCopiesAndColour()
        {
            var installation = Installation.GetInstance();
            var pro = typeof(Installation).GetField("pro", BindingFlags.NonPublic | BindingFlags.Instance);
            object wasPro = pro.GetValue(installation);
            pro.SetValue(installation, true);
            try
            {
                job.Set("Copies", 2).Set("Color", true).Set("PagesBw", 1).Set("PagesColor", 1);
                anna.Set("AccountingType", UserAccType.Balance).Set("Balance", new Fake<IBalance>().Set("Value", 119).Object);
                var refused = Release("r1");
                Assert.Equal("Error", (string)refused["ResponseString"]);
                Assert.Equal(6, (int)refused["ErrorCode"]); // NotEnoughBalance: (10 + 50) x 2 copies cost 120
                Assert.Empty(server.PrinterManager.Released);

                anna.Set("Balance", new Fake<IBalance>().Set("Value", 120).Object);
                Assert.Equal("Ok", (string)Release("r1")["ResponseString"]);
                Assert.Equal("J1", server.PrinterManager.Released.Single().JobID);
            }
            finally
            {
                pro.SetValue(installation, wasPro);
            }
        }

        // The release codes the user may pick (listed or scanned as QR code) are the mobile releases
        // whose target queue exists; an unknown code is not verified.
        [Fact]
        public void ReleasesAreListedAndAScannedReleaseCodeIsVerified()
        {
            var listed = JObject.Parse(Get("GetDevices?username=anna&searchId=7&pattern=&skip=0&limit=10"));
            Assert.Equal(7, (int)listed["SearchId"]);
            var lobbyDevice = listed["Devices"].Single();
            Assert.Equal("r1", (string)lobbyDevice["DeviceId"]);
            Assert.Equal("Lobby", (string)lobbyDevice["Name"]);
            Assert.True((bool)lobbyDevice["PrintPermission"]);

            var scanned = JObject.Parse(Get("VerifyQRCode?username=anna&deviceId=r1"));
            Assert.True((bool)scanned["Verified"]);
            Assert.Equal("Lobby", (string)scanned["Device"]["Name"]);
            Assert.False((bool)JObject.Parse(Get("VerifyQRCode?username=anna&deviceId=r9"))["Verified"]);
        }

        // A page of the release list tells how many releases match in all, so the app can ask for
        // the next page.
        [Fact]
        public void ReleasePageReportsTheTotalOfAllMatchingReleases()
        {
            var hall = new Fake<IMobileRelease>().Set("Oid", new Id("r2")).Set("Name", "Hall").Set("Targetqueue", new Id("q2")).Object;
            ((Fake<IMobileReleaseFactory>)RemotingServices.GetRealProxy(DataBase.MobileReleaseFactory)).On("GetAllForMobileService",
                a => new List<IMobileRelease> { hall, lobby.Object }.Skip((int)a[1]).Take((int)a[2] == 0 ? 2 : (int)a[2]).ToList());

            var page = JObject.Parse(Get("GetDevices?username=anna&searchId=1&pattern=&skip=0&limit=1"));

            Assert.Equal("Hall", (string)page["Devices"].Single()["Name"]);
            Assert.Equal(2, (int)page["Total"]);
        }

        // Upload targets are the queues that accept uploads.
        [Fact]
        public void QueuesAcceptingUploadsAreListed()
        {
            floor2.Set("AcceptsUploads", true);
            var queue = JObject.Parse(Get("GetQueues"))["Queues"].Single();
            Assert.Equal("q2", (string)queue["Oid"]);
            Assert.Equal("Floor2", (string)queue["Name"]);
            Assert.Equal((int)QueueType.EbxDirect, (int)queue["Type"]);
        }

        // Deleted jobs are removed at the PrinterManager holding them and from the database; a list
        // naming an unknown job deletes nothing.
        [Fact]
        public void DeletedJobsLeaveThePrinterManagerAndTheDatabase()
        {
            Assert.Equal("Error", (string)Post("DeleteJobs", "[{\"JobId\":\"J1\"},{\"JobId\":\"J9\"}]")["ResponseString"]);
            Assert.Empty(deletedFromDb);

            Assert.Equal("Ok", (string)Post("DeleteJobs", "[{\"JobId\":\"J1\"}]")["ResponseString"]);
            Assert.Equal("J1", server.PrinterManager.Deleted.Single());
            Assert.Same(job.Object, deletedFromDb.Single());
        }

        // Projects and their subprojects are offered for cost accounting; a release books the chosen
        // ones on the job and keeps them as the user's last choice; an unknown subproject is refused.
        [Fact]
        public void ChosenProjectAndSubprojectAreBookedOnTheReleasedJob()
        {
            var project = JObject.Parse(Get("GetProjects?username=anna&searchId=2&pattern=&skip=0&limit=10"))["Projects"].Single();
            Assert.Equal("p1", (string)project["ProjectId"]);
            Assert.True((bool)project["HasSubprojects"]);
            Assert.Equal("Design", (string)JArray.Parse(Get("GetSubprojects?projectId=p1")).Single()["Name"]);

            anna.Object.ProjectSettings.Use = true;
            var refused = Post("ReleaseJobs?username=anna&deviceId=r1&projectId=p1&subprojectName=Build", "[{\"JobId\":\"J1\"}]");
            Assert.Equal(3, (int)refused["ErrorCode"]); // ProjectMissing

            var answer = Post("ReleaseJobs?username=anna&deviceId=r1&projectId=p1&subprojectName=Design", "[{\"JobId\":\"J1\"}]");
            Assert.Equal("Ok", (string)answer["ResponseString"]);
            Assert.Equal("Apollo", job.Object.ProjectName);
            Assert.Equal("Design", job.Object.SubprojectName);
            Assert.Equal("Apollo", anna.Object.ProjectSettings.LastProject);
            Assert.Equal("J1", server.PrinterManager.Released.Single().JobID);
        }

        // The app's housekeeping: the server answers it is up, tells whether PIN login is allowed and
        // whether the user may upload.
        [Fact]
        public void StatusSettingsAndPermissionsFollowTheConfiguration()
        {
            Assert.Equal("Service is UP!", (string)JObject.Parse(Get("GetStatus"))["ResponseString"]);
            Assert.False((bool)JObject.Parse(Get("GetSettings"))["IsPinLoginAllowed"]);
            Assert.False((bool)JObject.Parse(Get("GetUserPermissions?username=anna"))["HasUploadingEnabled"]);

            Config.MobileAllowPinLogin = true;
            Config.UserportalAllowUpload = true;
            Assert.True((bool)JObject.Parse(Get("GetSettings"))["IsPinLoginAllowed"]);
            Assert.True((bool)JObject.Parse(Get("GetUserPermissions?username=anna"))["HasUploadingEnabled"]);
        }

        // A document uploaded from the phone is kept encrypted in the upload directory, then becomes
        // a job of the user in the chosen queue (here a queue of this server's own print server),
        // its content stored encrypted in the spool directory.
        [Fact]
        public void UploadedDocumentBecomesAJobInTheChosenQueue()
        {
            byte[] pdf = Pdf();
            string spooled = Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), "U1.IPP");
            File.Delete(spooled);
            string answer;
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/octet-stream";
                answer = Encoding.UTF8.GetString(client.UploadData("http://127.0.0.1:" + server.Port
                    + "/MobileService/UploadFile?fileName=note.pdf&username=anna&sourceDevice=phone&queueOid=q1", pdf));
            }
            Assert.Equal("\"ok\"", answer);

            // The upload's hidden placeholder job is dropped once the job is made and spooled.
            var watch = Stopwatch.StartNew();
            while (!uploadDone && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(100);
            }
            var created = uploaded.Single();
            Assert.Same(anna.Object, created[0]);
            Assert.Equal("Secure", ((IQueue)created[1]).Name);
            Assert.Equal("note.pdf", ((PrintJobInfo)created[2]).DocumentName);
            Assert.Equal(1, ((PrintJobInfo)created[2]).Pages);
            FileStream file;
            using (var stored = new MemoryStream())
            {
                using (var decrypted = Crypter.GetCsDecrypt(spooled, out file))
                {
                    decrypted.CopyTo(stored);
                }
                file.Close();
                Assert.Equal(pdf, stored.ToArray());
            }
        }

        // A page preview of a held PDF job is rendered from its encrypted spool file into the preview
        // directory, encrypted; the app gets the image's name.
        [Fact]
        public void PagePreviewOfAHeldJobIsRenderedFromItsSpoolFile()
        {
            Config.EnablePrintPreview = true;
            job.Set("PJL", PrintJobLanguage.PDF).Set("IsIpp", true);
            FileStream file;
            using (var spool = Crypter.GetCsEncrypt(Path.Combine(SpoolDir.GetVirtualSpoolDirectory(), "J1.IPP"), out file))
            {
                spool.Write(Pdf(), 0, Pdf().Length);
            }
            file.Close();
            File.Delete(Path.Combine(Application.PrintPreviewAbsoluteDir, "preview_J1_0001.jpg.enc"));

            var preview = JObject.Parse(Get("GetImagePreview?jobID=J1&page=1"));

            Assert.Equal("preview_J1_0001.jpg.enc", (string)preview["Url"]);
            using (var image = new MemoryStream())
            {
                using (var decrypted = Crypter.GetCsDecrypt(Path.Combine(Application.PrintPreviewAbsoluteDir, "preview_J1_0001.jpg.enc"), out file))
                {
                    decrypted.CopyTo(image);
                }
                file.Close();
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, image.ToArray().Take(2).ToArray()); // a JPEG
            }
        }

        // A new port set on the settings page restarts the service (stop, then start) on that port.
        [Fact]
        public void RestartMovesTheServiceToTheConfiguredPort()
        {
            int old = server.Port;
            MobileService.GetInstance().Stop();
            Config.MobileServicePort = server.Port = MobileServer.FreePort();
            MobileService.GetInstance().Start();

            Assert.Equal("Service is UP!", (string)JObject.Parse(Get("GetStatus"))["ResponseString"]);
            using (var client = new WebClient())
            {
                Assert.Throws<WebException>(() => client.DownloadString("http://127.0.0.1:" + old + "/MobileService/GetStatus"));
            }
        }
    }
}
