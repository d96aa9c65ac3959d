using System.Collections.Generic;
using Core.Tests;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Util;
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.Solvimex.EventHandler.OpenPlatform;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Solvimex.Tests
{
    [Collection("Config")]
    public class LogEntryConverterTests
    {
        private static printCountType Count(int pages, string size, string colour)
        {
            return new printCountType { Pages = pages, PrintInfo = new printInfoType { PaperSize = size, ColorMode = colour, Duplex = "Simplex" } };
        }

        // The device's print log names the held job at the end of the document name; the record takes
        // the job's own name and project, the job leaves the database, and every count is priced by
        // its colour mode and format (A3 configured as large).
        [Fact]
        public void PrintLogEntry_TakesTheHeldJobAndPricesEachCount()
        {
            TestConfigFactory.Register();
            Config.EbxLargeFormats = new List<PaperFormat> { PaperFormat.A3 };
            IJob job = new Fake<IJob>().Set("DocumentName", "Report.pdf").Set("ProjectName", "P1")
                .Set("Creator", CreatorType.WIN_SPOOLER).Set("Size", 1234L).Object;
            var deleted = new List<IJob>();
            var jobs = new Fake<IJobFactory>()
                .On("FindByJobId", a => (string)a[0] == "AB12CD34" ? job : null)
                .On("Delete", a => { deleted.Add((IJob)a[0]); return true; });
            DataBase.RegisterFactories(null, null, null, null, null, null, null, null,
                new Fake<IDomainFactory>().Object, null, null, null, jobs.Object, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            IUser user = new Fake<IUser>().Set("Name", "anna").Set("Login", new Fake<ILogin>().Object).Object;
            IDevice device = new Fake<IDevice>().Set("UniqueIdentifier", "SN-1").Set("SerialNumber", "SN-1").Object;
            var prices = new PriceCalculator.Prices { BlackSmall = 5, BlackLarge = 9, FullColorSmall = 20, FullColorLarge = 40, TwinColorSmall = 10 };

            var log = new printLogEntryType
            {
                DocumentName = "\"Report.pdf_AB12CD34\"",
                WorkflowId = "17",
                BasicInfo = new workflowInfoLogEntryTypeBasicInfo(),
                PrintCountList = new printCountListType { PrintCount = new[] { Count(3, "A4", "Monochrome"), Count(2, "A3", "FullColor"), Count(1, "A4", "TwinColor") } }
            };
            RecordData data = new LogEntryConverter(user, device).CreateDataFromPrintLogEntry(log, prices);

            Assert.Equal(3 * 5 + 2 * 40 + 1 * 10, data.Cost);
            Assert.Equal(new[] { RecordColorMode.Monochrome, RecordColorMode.FullColor, RecordColorMode.TwinColor }, data.Prints.ConvertAll(p => p.ColorMode).ToArray());
            Assert.Equal("Report.pdf", data.DocumentName);
            Assert.Equal("AB12CD34", data.JobId);
            Assert.Equal("P1", data.Project);
            Assert.Equal(new[] { job }, deleted);

            // A second log for the same job finds it gone and keeps the device's document name.
            job = null;
            data = new LogEntryConverter(user, device).CreateDataFromPrintLogEntry(new printLogEntryType
            {
                DocumentName = "Report.pdf_AB12CD34",
                WorkflowId = "18",
                BasicInfo = new workflowInfoLogEntryTypeBasicInfo(),
                PrintCountList = new printCountListType { PrintCount = new[] { Count(1, "unknown", "Unknown") } }
            }, prices);
            Assert.Equal("Report.pdf_AB12CD34", data.DocumentName);
            // An unknown size takes the default format (A4, small), an unknown colour mode is full colour.
            Assert.Equal(20, data.Cost);
            Assert.Single(deleted);
        }

        // A document printed without a held job, whose quoted name is shorter than a separator and a
        // job id: the record keeps the name as the device gives it and prices the counts.
        [Fact]
        public void PrintLogEntry_KeepsAShortQuotedName()
        {
            TestConfigFactory.Register();
            DataBase.RegisterFactories(null, null, null, null, null, null, null, null,
                new Fake<IDomainFactory>().Object, null, null, null, new Fake<IJobFactory>().Object, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            IUser user = new Fake<IUser>().Set("Name", "anna").Set("Login", new Fake<ILogin>().Object).Object;
            IDevice device = new Fake<IDevice>().Set("UniqueIdentifier", "SN-1").Object;

            RecordData data = new LogEntryConverter(user, device).CreateDataFromPrintLogEntry(new printLogEntryType
            {
                DocumentName = "\"Memo.txt\"",
                WorkflowId = "19",
                BasicInfo = new workflowInfoLogEntryTypeBasicInfo(),
                PrintCountList = new printCountListType { PrintCount = new[] { Count(2, "A4", "Monochrome") } }
            }, new PriceCalculator.Prices { BlackSmall = 5 });

            Assert.Equal("\"Memo.txt\"", data.DocumentName);
            Assert.Equal(10, data.Cost);
        }

        // In cloud mode a held job that has no print data is taken as one not kept: the record takes
        // the job and books its upload size.
        [Fact]
        public void PrintLogEntry_InCloudModeTakesAHeldJobWithoutPrintData()
        {
            TestConfigFactory.Register();
            IJob job = new Fake<IJob>().Set("DocumentName", "Report.pdf").Set("Creator", CreatorType.WIN_SPOOLER).Set("Size", 1234L).Object;
            DataBase.RegisterFactories(null, null, null, null, null, null, null, null,
                new Fake<IDomainFactory>().Object, null, null, null, new Fake<IJobFactory>().On("FindByJobId", a => job).Object, null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            IUser user = new Fake<IUser>().Set("Name", "anna").Set("Login", new Fake<ILogin>().Object).Object;
            IDevice device = new Fake<IDevice>().Set("UniqueIdentifier", "SN-1").Object;

            Config.CloudMode = true;
            try
            {
                RecordData data = new LogEntryConverter(user, device).CreateDataFromPrintLogEntry(new printLogEntryType
                {
                    DocumentName = "Report.pdf_AB12CD34",
                    WorkflowId = "20",
                    BasicInfo = new workflowInfoLogEntryTypeBasicInfo(),
                    PrintCountList = new printCountListType { PrintCount = new[] { Count(2, "A4", "Monochrome") } }
                }, new PriceCalculator.Prices { BlackSmall = 5 });

                Assert.Equal("Report.pdf", data.DocumentName);
                Assert.True(data.AddUploadJobSize);
                Assert.Equal(10, data.Cost);
            }
            finally
            {
                Config.CloudMode = false;
            }
        }
    }
}
