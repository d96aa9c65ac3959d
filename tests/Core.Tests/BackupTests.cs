using System;
using System.IO;
using quaravan.Core.Misc;
using Xunit;

namespace Core.Tests
{
    [Collection("Config")]
    public class BackupTests
    {
        /// <summary>
        /// The dump tool (mongodump) is not installed here, which is how a backup fails on a host
        /// without it: the error reaches the settings page and the next backup may start.
        /// </summary>
        [Fact]
        public void ABackupIsRefusedForABadOrTakenNameAndFailsCleanlyWithoutTheDumpTool()
        {
            TestConfigFactory.Register();
            string folder = Path.Combine(Path.GetTempPath(), "core-tests-backup-" + Guid.NewGuid().ToString("N"));
            try
            {
                string error = null;
                Assert.False(BackupAndRestore.DoBackupAll("a/b", folder, ref error));
                Assert.Equal("The file name is not valid.", error);

                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "nightly.archive.zip"), "");
                Assert.False(BackupAndRestore.DoBackupAll("nightly", folder, ref error));
                Assert.Equal("A backup file with this name already exists.", error);
                Assert.False(BackupAndRestore.processingBackup);

                Assert.False(BackupAndRestore.DoBackupAll("monday", folder, ref error));
                Assert.Equal("The backup failed.", error);
                Assert.False(BackupAndRestore.processingBackup);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
