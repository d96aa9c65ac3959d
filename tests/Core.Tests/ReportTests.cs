using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Report;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class ReportTests
    {
        static IRecord Record(string user, RecordType type, params (int pages, RecordColorMode mode)[] prints)
        {
            var list = prints.Select(p => new Fake<IRecordPrint>().Set("Pages", p.pages).Set("ColorMode", p.mode).Object).ToList();
            return new Fake<IRecord>().Set("UserName", user).Set("Type", type).Set("Prints", list)
                .Set("HasColorPages", prints.Any(p => p.mode == RecordColorMode.FullColor)).Set("Cost", 10 * prints.Sum(p => p.pages)).Object;
        }

        static (IReport report, List<IRecord> records, List<ReportField> fields) SummaryByUser()
        {
            TestConfigFactory config = TestConfigFactory.Register();
            config.Values["CsvReportDelimiterSymbol"] = ";";
            SchedulerTests.Register(("userFactory", new Fake<IUserFactory>().On("GetAllOids", a => new List<OID>()).Object));
            ReportBase.ReportSubDirectory = Path.Combine(Path.GetTempPath(), "core-tests-reports-" + Guid.NewGuid().ToString("N"));
            IReport report = new Fake<IReport>().Set("Category", ReportCategory.Custom).Set("GroupByFirst", ReportField.Username)
                .Set("GroupBySecond", ReportField.Unused).Set("GroupByThird", ReportField.Unused).Object;
            var records = new List<IRecord>
            {
                Record("bob", RecordType.Print, (4, RecordColorMode.Monochrome)),
                Record("anna", RecordType.Print, (3, RecordColorMode.Monochrome), (2, RecordColorMode.FullColor)),
                Record("anna", RecordType.Scan),
            };
            return (report, records, new List<ReportField> { ReportField.LoginName, ReportField.JobsCount, ReportField.PagesTotal, ReportField.PagesColor, ReportField.PagesMono });
        }

        [Fact]
        public void ASummarizedCsvReportHasOneRowPerUserWithItsSums()
        {
            var (report, records, fields) = SummaryByUser();
            FileInfo file = new CsvReport(report, records, ReportField.LoginName, false).CreateFile("Usage", "all time", fields, true);

            string[] lines = File.ReadAllLines(file.FullName, Encoding.UTF8);
            Assert.Equal(3, lines.Length);
            // Rows in name order; anna: 2 records, 5 pages, 2 colour, 3 mono (the scan has no pages).
            Assert.Equal("\"anna\";\"2\";\"5\";\"2\";\"3\";", lines[1]);
            Assert.Equal("\"bob\";\"1\";\"4\";\"0\";\"4\";", lines[2]);
        }

        [Fact]
        public void ASummaryRowOfMixedTypesAndColoursShowsThemAsVarious()
        {
            var (report, _, _) = SummaryByUser();
            var records = new List<IRecord>
            {
                Record("anna", RecordType.Print, (2, RecordColorMode.FullColor)),
                Record("anna", RecordType.Copy, (1, RecordColorMode.Monochrome)),
                Record("anna", RecordType.Print, (3, RecordColorMode.FullColor)),
                Record("bob", RecordType.Copy, (4, RecordColorMode.Monochrome)),
            };
            var fields = new List<ReportField> { ReportField.LoginName, ReportField.RecordType, ReportField.JobColorType };
            FileInfo file = new CsvReport(report, records, ReportField.LoginName, false).CreateFile("Usage", "all time", fields, true);

            string[] lines = File.ReadAllLines(file.FullName, Encoding.UTF8);
            Assert.Equal("\"anna\";\"(various)\";\"(various)\";", lines[1]);
            Assert.Equal("\"bob\";\"Copy\";\"Black and white\";", lines[2]);
        }

        [Fact]
        public void TheDefaultColumnsOfADetailedReportShowTheUploadSizeOnlyInTheOperationsEdition()
        {
            var (_, records, _) = SummaryByUser();
            records[1].UploadJobSize = 4096;
            IReport report = new Fake<IReport>().Set("Category", ReportCategory.Custom).Set("Detailed", true).Set("GroupByFirst", ReportField.Unused)
                .Set("GroupBySecond", ReportField.Unused).Set("GroupByThird", ReportField.Unused).Object;
            CSProduct product = Application.CSProduct;
            try
            {
                Application.CSProduct = CSProduct.Operations;
                List<ReportField> fields = ReportUtils.GetDefaultReportFields(report);
                FileInfo file = new CsvReport(report, records, ReportField.LoginName, false).CreateFile("Usage", "all time", fields, false);
                string[] anna = File.ReadAllLines(file.FullName, Encoding.UTF8).Where(l => l.Contains("\"anna\"")).ToArray();
                Assert.Equal(2, anna.Length);
                Assert.Contains(anna, l => l.Contains("\"4096\""));

                Application.CSProduct = CSProduct.MOPS;
                Assert.DoesNotContain(ReportField.UploadJobSize, ReportUtils.GetDefaultReportFields(report));
            }
            finally
            {
                Application.CSProduct = product;
            }
        }

        [Fact]
        public void AGeneratedReportShowsEncryptedUserNamesOnlyToTheHolderOfTheRecordPassword()
        {
            TestConfigFactory config = TestConfigFactory.Register();
            config.Values["CsvReportDelimiterSymbol"] = ";";
            config.Values["EncrpytRecordPassword1"] = "ab";
            config.Values["EncrpytRecordPassword2"] = "cd";
            ReportBase.ReportSubDirectory = Path.Combine(Path.GetTempPath(), "core-tests-reports-" + Guid.NewGuid().ToString("N"));
            Func<IRecord> stored = () =>
            {
                var copy = new Fake<IRecord>().Set("Prints", new List<IRecordPrint>());
                copy.On("SetWithoutWriteToDbUserName", a => { copy.Set("UserName", a[0]); return null; });
                return new Fake<IRecord>().Set("UserName", Common.CryptMarker + new Crypter().Encrypt("anna")).Set("UserFullname", "").Set("UserPrincipalName", "")
                    .Set("UserEmail", "").Set("UserPin", "").Set("DocumentName", "").Set("Prints", new List<IRecordPrint>()).On("Copy", a => copy.Object).Object;
            };
            SchedulerTests.Register(("recordFactory", new Fake<IRecordFactory>().On("GetRecordsForReport", a => new List<IRecord> { stored() }).Object),
                ("userFactory", new Fake<IUserFactory>().On("GetAllOids", a => new List<OID>()).Object));
            IReport report = new Fake<IReport>().Set("Category", ReportCategory.Custom).Set("GroupByFirst", ReportField.LoginName)
                .Set("GroupBySecond", ReportField.Unused).Set("GroupByThird", ReportField.Unused).Object;
            var filter = new ReportFilter { ReportFields = new List<ReportField> { ReportField.LoginName, ReportField.JobsCount } };
            Func<string, string> row = password => File.ReadAllLines(new LocalReportGenerator(report, ReportFileType.Csv)
                .Generate("created", ReportSortDirection.Asc, filter, password, false).FullName, Encoding.UTF8)[1];

            Assert.Equal("\"anna\";\"1\";", row("abcd"));
            Assert.Equal("\"(encrypted)\";\"1\";", row("wrong"));
        }

        [Fact]
        public void ExportedBalanceActivitiesShowTheFullNameTheKindAndTheBalanceBeforeEachChange()
        {
            TestConfigFactory.Register();
            SchedulerTests.Register(("userFactory", new Fake<IUserFactory>().Object));
            var entries = new List<IActivity>
            {
                new Fake<IActivity>().Set("UserName", "anna").Set("Type", ActivityType.ReduceBalance).Set("NewBalance", 350).Set("Delta", 150).Set("ExecUser", "admin").Object,
                new Fake<IActivity>().Set("UserName", "bob").Set("Type", ActivityType.AddBalance).Set("NewBalance", 1000).Set("Delta", 200).Set("ExecUser", "Scheduler").Object,
            };
            var fullnames = new Map<string, string> { { "bob", "Bob Stone" } };

            string path = new ActivityReport().CreateCsv(entries, new List<string> { "username", "type", "old_balance", "amount" }, fullnames, false);

            string[] lines = File.ReadAllLines(path, Encoding.UTF8);
            var money = new quaravan.Core.Misc.Currency.CurrencyBuilder();
            var usage = quaravan.Core.App.Config.CurrencyFormatUsage;
            Assert.Equal(3, lines.Length);
            Assert.Equal("\"anna\";\"Balance reduced\";\"" + money.Create(500L, usage, false) + "\";\"" + money.Create(150L, usage, false) + "\"", lines[1]);
            Assert.Equal("\"Bob Stone\";\"Balance added\";\"" + money.Create(800L, usage, false) + "\";\"" + money.Create(200L, usage, false) + "\"", lines[2]);
            File.Delete(path);
        }

        [Fact]
        public void APdfReportHoldsTheSameTable()
        {
            var (report, records, fields) = SummaryByUser();
            FileInfo file = new PdfReport(report, records, ReportField.LoginName, false, Path.Combine(Path.GetTempPath(), "no-chart.png")).CreateFile("Usage", "all time", fields, true);

            var reader = new PdfReader(file.FullName);
            Assert.Equal(1, reader.NumberOfPages);
            string page = Encoding.GetEncoding(1252).GetString(reader.GetPageContent(1));
            Assert.Contains("(Usage)", page);
            Assert.Contains("(anna)", page);
            Assert.Contains("(bob)", page);
            // The scratch delimited file is gone: only the PDF is left in the report folder.
            Assert.Single(Directory.GetFiles(ReportBase.ReportSubDirectory));
        }
    }
}
