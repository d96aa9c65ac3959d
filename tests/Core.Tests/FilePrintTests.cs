using System;
using System.IO;
using quaravan.Core.DB;
using quaravan.Core.FilePrint;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class FilePrintTests
    {
        [Fact]
        public void AnUploadWhoseSpoolFileCannotBeWrittenLeavesNoJob()
        {
            TestConfigFactory.Register();
            var job = new Fake<IJob>().Set("JobId", "J1").Object;
            object deleted = null;
            SchedulerTests.Register(("jobFactory", new Fake<IJobFactory>().On("Create", a => job).On("Delete", a => { deleted = a[0]; return true; }).Object));
            string spool = Path.Combine(Path.GetTempPath(), "core-tests-spool-" + Guid.NewGuid().ToString("N"));
            // A folder in the spool file's place: the write fails.
            Directory.CreateDirectory(Path.Combine(spool, SpoolDir.VirtualDir, "J1.IPP"));
            string was = Environment.GetEnvironmentVariable(SpoolDir.SpoolDirVariable);
            Environment.SetEnvironmentVariable(SpoolDir.SpoolDirVariable, spool);
            try
            {
                var queue = new Fake<IQueue>().Set("Name", "follow-me").Set("Type", QueueType.Virtual).Object;
                var anna = new Fake<IUser>().Set("Name", "anna").Object;
                Assert.ThrowsAny<Exception>(() => SimplePrint.CreatePrintJob(anna, queue, new PrintJobInfo { DocumentName = "memo.pdf" }, new MemoryStream(new byte[] { 1, 2, 3 }),
                    CreatorType.WEB_UPLOAD, -1, -1, "upload", new AsposeCloudProtocol.DocumentAnalyzeData { PagesCount = 1 }));
                Assert.Same(job, deleted);
            }
            finally
            {
                Environment.SetEnvironmentVariable(SpoolDir.SpoolDirVariable, was);
                Directory.Delete(spool, true);
            }
        }
    }
}
