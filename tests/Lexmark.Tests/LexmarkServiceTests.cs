using System.Collections.Generic;
using System.Linq;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.DB.Device;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Lexmark.Tests
{
    /// <summary>
    /// The calls the Lexmark device app makes, posted to the service as the app on the device at
    /// 127.0.0.1 does (<see cref="LexmarkFixture"/>).
    /// </summary>
    [Collection("Config")]
    public class LexmarkServiceTests : IClassFixture<LexmarkFixture>
    {
        private readonly LexmarkFixture f;

        public LexmarkServiceTests(LexmarkFixture fixture)
        {
            f = fixture;
            f.Reset();
        }

        [Fact]
        public void CardLogin_AuthenticatesTheCardsUser_UnknownCardIsRefused()
        {
            var answer = f.Post("GetUser?type=card&credentials1=4711&credentials2=", "\"SN-1\"");
            Assert.True((bool)answer["Authenticated"]);
            Assert.Equal("anna", (string)answer["Username"]);

            answer = f.Post("GetUser?type=card&credentials1=9999&credentials2=", "\"SN-1\"");
            Assert.False((bool)answer["Authenticated"]);
            Assert.Equal("user_not_found", (string)answer["Reason"]);
        }

        // The user lists her held jobs at the device and releases one in black and white, twice: it
        // goes to the print server of the device's queue with her choices, addressed to the device;
        // when the device reports it printed, the print is booked to her and the held job is gone.
        [Fact]
        public void HeldJobIsListedReleasedToTheDevicesPrintServerAndItsPrintIsBooked()
        {
            var list = f.Post("GetJobs?username=anna", "\"SN-1\"");
            var job = list["Jobs"].Single();
            Assert.Equal("A1B2C3D4", (string)job["JobId"]);
            Assert.Equal("report.pdf", (string)job["DocumentName"]);
            Assert.Equal(3, (int)job["Pages"]);

            var answer = f.Post("ReleaseJobs?username=anna&projectId=&subprojectName=&serialNr=SN-1",
                "[{\"JobId\":\"A1B2C3D4\",\"Copies\":2,\"ChangedStatusCopies\":true,\"Mono\":true,\"ChangedStatusMono\":true,\"DuplexMode\":\"None\"}]");
            Assert.Equal("Ok", (string)answer["ResponseString"]);
            var released = Assert.Single(f.PrinterManager.Released);
            Assert.Equal("A1B2C3D4", released.JobID);
            Assert.Equal("anna", released.NewUserLogin);
            Assert.Equal("127.0.0.1", released.DeviceIP);
            Assert.Equal("A1B2C3D4.SPL", released.FileName);
            Assert.Equal(EbxRenderModes.GRAYSCALE, released.SetColor);
            Assert.Equal("2", released.SetCopies);
            Assert.Equal(PrintJobStatus.PrinterManager, f.Job.Object.PrintOrNull.Status);

            // The device names the printed job as the print server handed it on.
            var stats = "{\"jobID\":\"77\",\"userName\":\"anna\",\"esfJobType\":\"HeldJob\",\"jobName\":\"" + released.NewJobName + "\",\"prints\":["
                + string.Join(",", Enumerable.Repeat("{\"mediaSize\":\"ISO_A4\",\"coverageInfo\":{\"black\":5}}", 6)) + "]}";
            var balance = f.Post("OperationLog?serialNr=SN-1", stats);
            Assert.Equal("anna", (string)balance["UserName"]);
            var record = Assert.Single(f.Records);
            Assert.Equal(RecordType.Print, record.Item3);
            Assert.Equal("anna", record.Item2.Username);
            Assert.Equal("report.pdf", record.Item2.DocumentName);
            Assert.Equal("A1B2C3D4", record.Item2.JobId);
            var print = Assert.Single(record.Item2.Prints);
            Assert.Equal((PaperFormat.A4, RecordColorMode.Monochrome, 6), (print.Format, print.ColorMode, print.Pages));
            Assert.Same(f.Job.Object, Assert.Single(f.Deleted));
        }

        // A balance user whose balance is used up, a user who must name a project and names none:
        // nothing reaches the print server, the job keeps no print order, and the device is told why
        // (error 10).
        [Fact]
        public void ReleaseIsRefusedWithoutBalanceOrWithoutTheRequiredProject()
        {
            f.User("bob", "4712", UserAccType.Balance, -20);
            f.Job.Set("UserOid", f.Users["bob"].Oid).Set("UserName", "bob");

            var answer = f.Post("ReleaseJobs?username=bob&projectId=&subprojectName=&serialNr=SN-1", "[{\"JobId\":\"A1B2C3D4\"}]");

            Assert.Equal("Error", (string)answer["ResponseString"]);
            Assert.Equal(10, (int)answer["ErrorCode"]);
            Assert.Empty(f.PrinterManager.Released);
            Assert.Null(f.Job.Object.PrintOrNull);

            f.Users["anna"].ProjectSettings.Use = true;
            f.Users["anna"].ProjectSettings.Required = true;
            answer = f.Post("ReleaseJobs?username=anna&projectId=&subprojectName=&serialNr=SN-1", "[{\"JobId\":\"A1B2C3D4\"}]");
            Assert.Equal((10, "No project id transmitted"), ((int)answer["ErrorCode"], (string)answer["ErrorInfo"]));
            Assert.Empty(f.PrinterManager.Released);
        }

        // The user deletes her held job at the device: the print server drops its spool file, the job
        // leaves the database and the saved sheets are booked to her as deleted by the user. A job
        // the database does not know is answered with error 9.
        [Fact]
        public void HeldJobIsDeletedOnThePrintServerAndInTheDatabase_UnknownJobIsRefused()
        {
            var answer = f.Post("DeleteJobs?serialNr=SN-1", "[{\"JobId\":\"A1B2C3D4\"}]");

            Assert.Equal("Ok", (string)answer["ResponseString"]);
            Assert.Equal("A1B2C3D4", Assert.Single(f.PrinterManager.DeletedIds));
            Assert.Same(f.Job.Object, Assert.Single(f.Deleted));
            var record = Assert.Single(f.Records);
            Assert.Equal((RecordType.Eco, "anna", EcoReason.DeletedByUser), (record.Item3, record.Item1.Name, record.Item2.Reason));

            answer = f.Post("DeleteJobs?serialNr=SN-1", "[{\"JobId\":\"NOSUCHID\"}]");
            Assert.Equal(9, (int)answer["ErrorCode"]);
        }

        // The device reports a copy, an e-mail scan and a sent fax of the logged-in user: each is
        // booked as its kind of record, taken off her quotas (scans and faxes leave the total quota
        // as the default setting has it), and the answer shows the quotas left.
        [Fact]
        public void CopyScanAndFaxReportsAreBookedAndTakenOffTheQuota()
        {
            var quota = f.Users["anna"].Quota;
            quota.Total = 100;
            quota.Copy = 50;
            quota.Scan = 20;
            quota.Fax = 10;
            string side = "{\"mediaSize\":\"ISO_A4\",\"coverageInfo\":{\"black\":5}}";

            var answer = f.Post("OperationLog?serialNr=SN-1", "{\"jobID\":\"c1\",\"userName\":\"anna\",\"esfJobType\":\"Copy\",\"prints\":[" + side + "," + side + "]}");
            Assert.Equal((98, 48), ((int)answer["Quota"]["Total"], (int)answer["Quota"]["Copy"]));
            answer = f.Post("OperationLog?serialNr=SN-1", "{\"jobID\":\"s1\",\"userName\":\"anna\",\"esfJobType\":\"Email\",\"scans\":[{\"colorType\":\"color\"},{\"colorType\":\"mono\"},{\"colorType\":\"mono\"}]}");
            Assert.Equal((98, 17), ((int)answer["Quota"]["Total"], (int)answer["Quota"]["Scan"]));
            answer = f.Post("OperationLog?serialNr=SN-1", "{\"jobID\":\"f1\",\"userName\":\"anna\",\"esfJobType\":\"FaxSend\",\"scans\":[{\"colorType\":\"mono\"}],\"prints\":[]}");
            Assert.Equal((98, 9), ((int)answer["Quota"]["Total"], (int)answer["Quota"]["Fax"]));

            Assert.Equal(new[] { RecordType.Copy, RecordType.Scan, RecordType.Fax }, f.Records.Select(r => r.Item3).ToArray());
            Assert.Equal(2, f.Records[0].Item2.Prints.Single().Pages);
            Assert.Equal(3, f.Records[1].Item2.ScanPages);
            Assert.Equal(1, f.Records[2].Item2.FaxPages);
        }

        // Events of the device app: a balance user's logout frees the balance reserved for him at
        // the device, "unlock" lifts the lock after wrong logins, "home" ends a card assignment.
        [Fact]
        public void UserEventsEndTheSessionsBudgetUnlockTheDeviceAndEndACardAssignment()
        {
            f.User("bob", "4712", UserAccType.Balance, 500);
            f.Session.BudgetInternal = 500;
            var answer = f.Post("UserEvent?type=logout&arg=bob", "\"SN-1\"");
            Assert.Equal("logout", (string)answer["ResponseString"]);
            Assert.Equal(0, f.Session.BudgetInternal);

            f.Device.Object.FailedAttemptsCount = 3;
            f.Post("UserEvent?type=unlock&arg=", "\"SN-1\"");
            Assert.Equal(0, f.Device.Object.FailedAttemptsCount);

            f.Device.Object.CardAssignId = "0815";
            f.Post("UserEvent?type=home&arg=", "\"SN-1\"");
            Assert.Null(f.Device.Object.CardAssignId);
        }

        // The device reports an alert and its supply levels: both are kept on its record.
        [Fact]
        public void DeviceAlertsAndSupplyLevelsAreKeptOnTheDevice()
        {
            var answer = f.Post("DeviceStatus?statusMessage=Paper%20jam&alertType=1&subsystem=tray2", "\"SN-1\"");
            Assert.Equal("Ok", (string)answer["ResponseString"]);
            IDevice device = f.Device.Object;
            Assert.Equal(("Paper jam", "tray2", DeviceStatus.Error), (device.EsfDeviceStatusMessage, device.EsfDeviceSubsystem, device.DeviceHealthStatus));
            f.Post("DeviceStatus?statusMessage=&alertType=2&subsystem=", "\"SN-1\"");
            Assert.Equal(DeviceStatus.Offline, device.DeviceHealthStatus);
            f.Post("DeviceStatus?statusMessage=&alertType=0&subsystem=", "\"SN-1\"");
            Assert.Equal(DeviceStatus.Ok, device.DeviceHealthStatus);

            f.Post("TonersStatus?blackToner=80&yellowToner=70&cyanToner=60&magentaToner=50&imagingUnit=40&maintenanceKit=30", "\"SN-1\"");
            Assert.Equal((80, 70, 60, 50, 40, 30), (device.TonerBlack, device.TonerYellow, device.TonerCyan, device.TonerMagenta, device.TonerEsfImagingUnit, device.TonerEsfMaintenanceKit));
            Assert.True(device.LastOnline > System.DateTime.Now.AddMinutes(-1));
        }

        // The app registers its device when it starts. On a server of its own the device is the one
        // the administrator set up, so the app is only told so; in cloud mode an unknown serial
        // number becomes a new device with every virtual queue, a known one gets the app's new data.
        [Fact]
        public void DeviceAppRegistersItsDevice()
        {
            var answer = f.Post("LoginDevice?appVersion=2.1&localHostname=lex1&localIpAddress=10.0.0.7&isColor=true", "\"SN-9\"");
            Assert.Equal(("false", false), ((string)answer["ResponseString"], (bool)answer["CloudModeEnabled"]));

            Config.CloudMode = true;
            var queues = new List<IQueue> { new Fake<IQueue>().Object };
            f.Queues.On("GetAllVirtualQueues", a => queues);
            IDevice created = null;
            List<IQueue> added = null;
            f.Devices.On("FindBySerialNumber", a => created).On("Create", a =>
            {
                var device = new Fake<IDevice>().Set("UniqueIdentifier", a[0]);
                device.On("CreateEsf", b => { IEsf esf = new Fake<IEsf>().Object; device.Set("EsfOrNull", esf); return esf; })
                    .On("AddQueues", b => { added = (List<IQueue>)b[0]; return null; });
                return created = device.Object;
            });

            answer = f.Post("LoginDevice?appVersion=2.1&localHostname=lex1&localIpAddress=10.0.0.7&isColor=true", "\"SN-9\"");
            Assert.Equal("Device sucessfully added: SN-9", (string)answer["ResponseString"]);
            Assert.True((bool)answer["CloudModeEnabled"] && (bool)answer["AllowDirectPrint"] && (bool)answer["UsePinFirst"]);
            Assert.Same(queues, added);
            Assert.Equal(("SN-9", "2.1", "lex1", "10.0.0.7", true), (created.SerialNumber, created.AppVersion, created.LocalHostname, created.LocalIpAddress, created.IsColor));

            answer = f.Post("LoginDevice?appVersion=2.2&localHostname=&localIpAddress=&isColor=true", "\"SN-9\"");
            Assert.StartsWith("Device with this serial number already exists", (string)answer["ResponseString"]);
            Assert.Equal(("2.2", "lex1"), (created.AppVersion, created.LocalHostname));
        }

        // The user picks a project for cost accounting: the page of projects she may use with their
        // total, then the subprojects of the one chosen.
        [Fact]
        public void ProjectsAndTheirSubprojectsAreListed()
        {
            OID oid = new Fake<OID>().On("ToString", a => "p-17").Object;
            var sub = new Fake<ISubproject>().Set("Name", "phase 2").Set("Description", "second phase").Object;
            IProject project = new Fake<IProject>().Set("Oid", oid).Set("Name", "Bridge").Set("Description", "new bridge").Set("Global", true)
                .Set("Subprojects", new List<ISubproject> { sub }).On("SubprojectCount", a => 1L).Object;
            var all = new List<IProject> { project, new Fake<IProject>().Set("Oid", new Fake<OID>().Object).Set("Name", "Bridge B").Object };
            f.Projects.On("GetAllForMobileService", a => (string)a[1] != "anna" ? new List<IProject>()
                : all.Skip((int)a[2]).Take((int)a[3] > 0 ? (int)a[3] : all.Count).ToList())
                .On("FindByOID", a => ReferenceEquals(a[0], oid) ? project : null);
            f.Oids.On("Parse", a => (string)a[0] == "p-17" ? oid : null);

            var answer = f.Post("GetProjects?searchId=4&pattern=Bri&skip=0&limit=1", "\"anna\"");
            Assert.Equal((2, 4), ((int)answer["Total"], (int)answer["SearchId"]));
            var listed = answer["Projects"].Single();
            Assert.Equal(("p-17", "Bridge", true, true), ((string)listed["ProjectId"], (string)listed["Name"], (bool)listed["IsGlobal"], (bool)listed["HasSubprojects"]));

            answer = f.Post("GetSubprojects", "\"p-17\"");
            Assert.Equal("phase 2", (string)answer["SubProjects"].Single()["Name"]);
        }

        // The app's own log lines land in the server's log under the device's address, with the
        // app's class, method and line: errors as errors, test lines flagged, others as information.
        [Fact]
        public void DeviceAppLogLinesLandInTheServerLog()
        {
            string marker = System.Guid.NewGuid().ToString("N");
            foreach (string type in new[] { "error", "test", "info" })
            {
                var answer = f.Post("LogMessage?type=" + type + "&serverIp=10.0.0.1&callerClass=ReleaseView&callerMethod=onPrint&lineNumber=42&serialNr=SN-1", "\"" + type + " " + marker + "\"");
                Assert.Equal("Log sent", (string)answer["ResponseString"]);
            }

            string log = System.IO.File.ReadAllText(quaravan.ToolBox.Logger.Log.CurrentLogFile);
            Assert.Matches("ERR Lex +\\[127\\.0\\.0\\.1\\] +ReleaseView\\.onPrint\\[42\\] > error " + marker, log);
            Assert.Matches("TEST.*ReleaseView\\.onPrint\\[42\\].*Device IP\\(127\\.0\\.0\\.1\\) Server\\(10\\.0\\.0\\.1\\) - test " + marker, log);
            Assert.Matches("  +Lex +\\[127\\.0\\.0\\.1\\] +ReleaseView\\.onPrint\\[42\\] > info " + marker, log);
        }

        // A card the server does not know starts its assignment at a device that allows it; the next
        // user who signs in there (by PIN) gets the card, and her next card login succeeds.
        [Fact]
        public void UnknownCardIsAssignedToTheUserWhoSignsInNext()
        {
            // The assignment waits for one minute (milliseconds).
            Config.EsfCardAssignTimeout = 60000;
            f.Device.Object.CardAssign = true;
            var answer = f.Post("GetUser?type=card&credentials1=5555&credentials2=", "\"SN-1\"");
            Assert.Equal(("card_assign", false), ((string)answer["Reason"], (bool)answer["Authenticated"]));

            answer = f.Post("GetUser?type=pin&credentials1=1234&credentials2=", "\"SN-1\"");
            Assert.Equal(("card_assign_success", true, "anna"), ((string)answer["Reason"], (bool)answer["Authenticated"], (string)answer["Username"]));
            Assert.Null(f.Device.Object.CardAssignId);

            answer = f.Post("GetUser?type=card&credentials1=5555&credentials2=", "\"SN-1\"");
            Assert.Equal("anna", (string)answer["Username"]);
        }

        // Wrong PINs are counted per device; the configured count locks the device for the
        // configured minutes, and a good login starts the count anew.
        [Fact]
        public void WrongPinsLockTheDevice()
        {
            Config.WrongAuthMaxTries = 2;
            var answer = f.Post("GetUser?type=pin&credentials1=0000&credentials2=", "\"SN-1\"");
            Assert.Equal("user_not_found", (string)answer["Reason"]);
            answer = f.Post("GetUser?type=pin&credentials1=0000&credentials2=", "\"SN-1\"");
            Assert.Equal(("device_locked", "300"), ((string)answer["Reason"], (string)answer["Args"]));

            Assert.True((bool)f.Post("GetUser?type=pin&credentials1=1234&credentials2=", "\"SN-1\"")["Authenticated"]);
            Assert.Equal(0, f.Device.Object.FailedAttemptsCount);
        }

        // On a device set to quick print, the login itself sends all the user's held jobs to the
        // print server of the device's queue and tells the app how many.
        [Fact]
        public void QuickPrintDeviceReleasesTheHeldJobsAtLogin()
        {
            f.Device.Object.QuickPrint = true;
            var answer = f.Post("GetUser?type=card&credentials1=4711&credentials2=", "\"SN-1\"");

            Assert.Equal(("anna", "1"), ((string)answer["Username"], (string)answer["Args"]));
            var released = Assert.Single(f.PrinterManager.Released);
            Assert.Equal(("A1B2C3D4", "anna", "127.0.0.1"), (released.JobID, released.NewUserLogin, released.DeviceIP));
        }

        // A balance user with no balance left may still sign in for what costs nothing (here every
        // price is 0: no pro licence), told that his balance is used up; while his balance is held
        // for a session at another device, he is refused and told where.
        [Fact]
        public void BalanceUserWithoutBalanceSignsInOnlyForFreeFunctions_ReservedElsewhereIsRefused()
        {
            f.User("bob", "4712", UserAccType.Balance, 0);
            var answer = f.Post("GetUser?type=card&credentials1=4712&credentials2=", "\"SN-1\"");
            Assert.Equal((true, "balance_reserved"), ((bool)answer["Authenticated"], (string)answer["Reason"]));

            f.ReservedAt.Add(new Fake<IDevice>().Set("UniqueIdentifier", "lex-7").Object);
            answer = f.Post("GetUser?type=card&credentials1=4712&credentials2=", "\"SN-1\"");
            Assert.Equal((false, "balance_reserved"), ((bool)answer["Authenticated"], (string)answer["Reason"]));
            Assert.Contains("lex-7", (string)answer["Args"]);
        }
    }
}
