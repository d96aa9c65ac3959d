using System;
using System.IO;
using System.Threading;
using quaravan.PrinterManager.Misc;
using Xunit;

namespace PrinterManager.Tests
{
    /// <summary>Housekeeping the PrinterManager starts (job 21).</summary>
    public class HousekeepingTests
    {
        [Fact]
        public void LogFilesOlderThanTheSetDaysAreDeletedAtStart()
        {
            var log = quaravan.ToolBox.Logger.Log.Instance; // the program has logged by then
            string dir = quaravan.ToolBox.Logger.Log.LogPath;
            Directory.CreateDirectory(dir);
            string old = Path.Combine(dir, "bririTo_" + Guid.NewGuid().ToString("N") + ".log");
            string recent = Path.Combine(dir, "bririTo_" + Guid.NewGuid().ToString("N") + ".log");
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-Config.LogDeleteAfterDays - 1));
            try
            {
                LogDirCleaner.Start();

                for (int i = 0; i < 150 && File.Exists(old); i++) Thread.Sleep(100);
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
            }
            finally
            {
                File.Delete(old);
                File.Delete(recent);
            }
        }
    }
}
