/*
 * Makes a full database backup in the schedules subfolder of the backup path, then prunes older
 * backups of the same task. Execute first moves files over with FixWrongSchedulesPath and turns
 * the task name into a file-safe prefix. It then runs the backup and deletes the alphabetically
 * first backups with that prefix until only the configured number remain. Errors are logged, and a
 * failed backup ends the run before any pruning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;


namespace quaravan.Core.Schedules
{
    internal sealed class DBBackupTask : IScheduleTask
    {
        public string TaskName { get; set; }

        /// <summary>
        /// number of backups to be kept during execution of this task
        /// </summary>
        public int backupNumber { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                DBBackupTask.FixWrongSchedulesPath();
                // The number of backups to keep comes from backupFileNr and is 0 when missing.
                int backupFileNrToKeep = (int)args.Get("backupFileNr", 0);
                string fName = String.Empty;

                string taskName = TaskName;
                // Characters not allowed in Windows file names become hyphens, so a task named
                // "Daily/DB" gives the prefix "Daily-DB".
                char[] invalidChars = { '\\', '/', ':', '*', '?', '<', '>', '|', '"' };
                foreach (char c in invalidChars)
                {
                    taskName = taskName.Replace(c, '-'); // replace char with hyphen -> no path name possible
                }

                string backupFolder = Path.Combine(Config.BackupPath, "schedules\\");
                if (!Misc.BackupAndRestore.DoBackupAll(Misc.BackupAndRestore.GetBackupFileNameSuggestion(taskName), backupFolder, ref fName))
                {
                    Logger.System().Error("'{0}': Database could not be saved. - {1}", TaskName, fName);
                    return;
                }

                // Only names starting with the cleaned task name plus an underscore count as this
                // task's backups. The underscore keeps backups of a task "A2" out of the list for
                // task "A".
                List<string> backupFiles = Misc.BackupAndRestore.GetBackupFiles().Select(f => f.Item1).ToList();
                List<string> iterationBackups = new List<string>();
                foreach (var item in backupFiles)
                {
                    if (item.StartsWith(taskName + "_"))
                    {
                        iterationBackups.Add(item);
                    }
                }

                //order alphabetical ascending
                iterationBackups.Sort();

                // Deletion starts at the front of the sorted list: with 5 matching backups and
                // backupFileNr 3, the first 2 are deleted.
                int numberOfBackupsToKeep = iterationBackups.Count;

                var index = 0;
                while (numberOfBackupsToKeep > backupFileNrToKeep)
                {
                    try
                    {
                        // Each backup consists of an archive file and two reg files. A failure on
                        // one file skips the rest of that backup, and the loop moves on to the
                        // next.
                        File.Delete(backupFolder + iterationBackups[index] + ".archive");
                        File.Delete(backupFolder + iterationBackups[index] + "_dm.reg");
                        File.Delete(backupFolder + iterationBackups[index] + "_pm.reg");
                    }
                    catch { }

                    index++;
                    numberOfBackupsToKeep--;
                }

                Logger.System().Info("'{0}': Database backup successfully executed", TaskName);
            }
            catch (Exception exc)
            {
                Logger.System().Error(exc);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {

        }

        public void SetNumberOfBackups(int number)
        {
            backupNumber = number;
        }

        /// <summary>
        /// In versions prior to 5.7.2.2 the work directory was set wrong. This got fixed in version 5.7.2.2. This functions reads all files from the old folder and copys them to the new one.
        /// </summary>
        public static void FixWrongSchedulesPath()
        {
            // Copies overwrite same-named files. The finally step empties and removes the old
            // folder only when every copy succeeded.
            var oldPath = System.IO.Path.Combine(Config.BackupPath, "shedules\\");
            var newPath = System.IO.Path.Combine(Config.BackupPath, "schedules\\");
            var copied = false;

            try
            {
                if (!System.IO.Directory.Exists(oldPath))
                {
                    return;
                }

                if (!System.IO.Directory.Exists(newPath))
                {
                    System.IO.Directory.CreateDirectory(newPath);
                }

                foreach (var file in System.IO.Directory.GetFiles(oldPath, "*.*", System.IO.SearchOption.AllDirectories))
                {
                    // The target path is built by swapping the old folder prefix for the new one,
                    // which keeps each file's relative path.
                    System.IO.File.Copy(file, file.Replace(oldPath, newPath), true);
                }

                copied = true;
            }
            catch(Exception exc)
            {
                // Errors go to the management log. The old folder stays in place because copied
                // remains false.
                Logger.Management().Error(exc);
            }
            finally
            {
                if (copied && System.IO.Directory.Exists(oldPath))
                {
                    foreach (var file in System.IO.Directory.GetFiles(oldPath))
                    {
                        System.IO.File.Delete(file);
                    }

                    // The recursive delete also removes subfolders, whose files the loop above did
                    // not touch.
                    System.IO.Directory.Delete(oldPath, true);
                }
            }
        }
    }
}
