using System;
using System.IO;
using quaravan.ToolBox.Log;
using quaravan.ToolBox.Logger;
using Xunit;

namespace ToolBox.Tests
{
    [Collection("ToolBox process state")]
    public class LogTests
    {
        [Fact]
        public void WriterLinesLandInTheDailyFileBesideTheProgramFolder()
        {
            var marker = "marker-" + Guid.NewGuid().ToString("N");
            ToolBoxLogger.General().Warning(marker);
            ToolBoxLogger.General().Info("job-7", "printed {0} of {1}", 2, null);
            // An exception that was never thrown has no TargetSite; the catch-all handlers log such ones too.
            ToolBoxLogger.General().Error("job-8", new InvalidOperationException("never thrown " + marker));

            var file = Log.CurrentLogFile;
            Assert.Equal(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "log")), Path.GetDirectoryName(file));
            Assert.Equal(ApplicationInfo.Product.Name + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log", Path.GetFileName(file));
            var text = File.ReadAllText(file);
            Assert.Matches("WRN TlBx +LogTests\\.WriterLinesLandInTheDailyFileBesideTheProgramFolder\\[\\d+\\] > " + marker, text);
            Assert.Contains("[job-7]", text);
            Assert.Contains("printed 2 of <NULL>", text);
            Assert.Contains("never thrown " + marker, text);
        }
    }
}
