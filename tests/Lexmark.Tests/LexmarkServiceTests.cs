using System.Linq;
using quaravan.Core.DB;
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

        // A balance user whose balance is used up: nothing reaches the print server, the job keeps
        // no print order, and the device is told why (error 10).
        [Fact]
        public void ReleaseWithoutBalanceIsRefused()
        {
            f.User("bob", "4712", UserAccType.Balance, -20);
            f.Job.Set("UserOid", f.Users["bob"].Oid).Set("UserName", "bob");

            var answer = f.Post("ReleaseJobs?username=bob&projectId=&subprojectName=&serialNr=SN-1", "[{\"JobId\":\"A1B2C3D4\"}]");

            Assert.Equal("Error", (string)answer["ResponseString"]);
            Assert.Equal(10, (int)answer["ErrorCode"]);
            Assert.Empty(f.PrinterManager.Released);
            Assert.Null(f.Job.Object.PrintOrNull);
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
    }
}
