/*
 * Scheduled task that writes a records backup into a "schedules" subfolder of the configured
 * records backup path, then counts the stored backups whose file names start with this task's
 * backup name and logs that count. When the backup routine reports failure, its message is logged
 * and the run ends; any exception is caught and logged, so nothing propagates to the scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.Misc;
using quaravan.Core.DB;
using ILogger = quaravan.ToolBox.Logger.SystemLogWriter;
using quaravan.Core.Log;

namespace quaravan.Core.Schedules
{
    internal sealed class DBRecordsBackupTask : IScheduleTask
    {
        private static readonly ILogger Logger = Core.Log.Logger.System();

        public string TaskName { get; set; }

        public void Execute(quaravan.ToolBox.Misc.Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                string msg = string.Empty;

                // On a small business host the uid is appended so each tenant's backups get
                // distinct names. The loop below replaces each character not allowed in Windows
                // file names with '-', so "Daily:DB" becomes "Daily-DB".
                string BackupName = ToolBox.Cloud.CloudManager.StartupInfo.IsSmallBusinessHost ? (TaskName + "_" + ToolBox.Cloud.SmallBusiness.StaticUid) : TaskName;
                foreach (char c in @"\/:*?<>|""")
                    BackupName = BackupName.Replace(c, '-');

                string backupFolder = System.IO.Path.Combine(App.Config.RecordsBackupPath, @"schedules\");

                if (!BackupAndRestore.DoBackupOldRecords(BackupAndRestore.GetRecordsBackupFileNameSuggestion(BackupName), backupFolder, ref msg))
                {
                    Logger.Error("'{0}': Records could not be saved. - {1}", TaskName, msg);
                    return;
                }

                List<string> records = BackupAndRestore.GetRecordsBackupFiles().Select(f => f.Item1).ToList();
                List<string> crtBackups = new List<string>();

                foreach (string file in records)
                {
                    // The trailing underscore keeps a task named "Daily" from counting the backups
                    // of a task named "Daily2".
                    if (file.StartsWith(BackupName + "_"))
                        crtBackups.Add(file);
                }

                crtBackups.Sort();
                int crtBackupsCount = crtBackups.Count;

                Logger.Info("'{0}': Records backup successfully executed. Record backups count: {1}", TaskName, crtBackupsCount);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
