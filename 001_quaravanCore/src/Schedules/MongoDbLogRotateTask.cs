/*
 * Rotates the MongoDB log and then trims the rotated log files, but only when MongoDB logging is
 * enabled. Execute starts the mongo shell against the local admin database with a logRotate
 * command, pauses one second and then calls ClearMongoLog. ClearMongoLog deletes db.log.* files
 * older than LogDeleteAfterDays, then deletes the oldest until the total fits MongoDbLogMaxSize,
 * stopping the size rule once two or fewer files remain. Exceptions in either method are logged
 * and end that method.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.Core.App;

using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.Schedules
{
    class MongoDbLogRotateTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            if (Config.MongoDbLogging)
            {
                try
                {
                    // The process is not waited on, so the one-second sleep is the only gap
                    // between starting the rotation and scanning the log files.
                    Process p = new Process();
                    p.StartInfo.FileName = Application.MongoExe;
                    p.StartInfo.Arguments = "localhost:" + Config.MongoDbPort + "/admin --eval \"db.runCommand({ logRotate: 1})\"";
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    Logger.System().Info("MongoDB log rotate command line: " + p.StartInfo.FileName + " " +
                                         p.StartInfo.Arguments);

                    p.Start();
                    Thread.Sleep(1000);

                    ClearMongoLog();
                }
                catch (Exception e)
                {
                    Logger.System().Error(e);
                }
            }
        }

        /// <summary>
        /// In cloud mode this works on the persistent log path, rewritten for a small-business
        /// host, and otherwise on LogPath. A MongoDbLogMaxSize of zero skips this cleanup entirely,
        /// including the age rule.
        /// </summary>
        private void ClearMongoLog()
        {
            try
            {
                string logPath = quaravan.ToolBox.Logger.Log.LogPath;
                if (Config.CloudMode)
                {
                    logPath = quaravan.ToolBox.Logger.Log.LogPathPersistent;
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        logPath = quaravan.ToolBox.Logger.Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logPath);
                    }
                }

                long maxLogDirSize = Config.MongoDbLogMaxSize;
                if (maxLogDirSize == 0)
                {
                    Logger.System().Info("MongoDbLogDirCleaner disabled.");
                    return;
                }

                string printableMaxLogDirSize;
                // The display uses integer division, so 3145728 bytes prints as "3 MB".
                if (maxLogDirSize > 1048575)
                {
                    printableMaxLogDirSize = (maxLogDirSize / 1048576) + " MB";
                }
                else if (maxLogDirSize > 1023)
                {
                    printableMaxLogDirSize = (maxLogDirSize / 1024) + " KB";
                }
                else
                {
                    printableMaxLogDirSize = maxLogDirSize + " bytes";
                }

                Logger.System().Info("MongoDbLogDirCleaner action. Cleaning now '{0}' to max size of {1}.", logPath, printableMaxLogDirSize);
                long dirSizeGes = 0;
                DirectoryInfo di;
                do
                {
                    di = new DirectoryInfo(logPath);
                    di.GetFiles("db.log.*").ToList()
                        .ForEach(delegate(FileInfo file)
                        {
                            if (file.LastWriteTime < DateTime.Now.AddDays(-Config.LogDeleteAfterDays))
                            {
                                file.Delete();
                                Logger.General().Info(null, "File.Deleted->" + file.Name);
                            }
                        });

                    // The list is sorted by LastWriteTime ascending, so files[0] is the oldest
                    // rotated log. Example with a 10 MB limit and four 6 MB files: the 24 MB total
                    // deletes one file and 18 MB deletes another, leaving two files, so the loop
                    // stops at 12 MB.
                    FileInfo[] files = new DirectoryInfo(logPath).GetFiles("db.log.*").OrderBy(file => file.LastWriteTime).ToArray();
                    if (files.Length <= 2)
                    {
                        break;
                    }

                    dirSizeGes = files.Sum(file => file.Length);
                    if (dirSizeGes > maxLogDirSize)
                    {
                        files[0].Delete();
                        Logger.General().Info(null, "File.Deleted->" + files[0]);
                    }
                }
                while (dirSizeGes > maxLogDirSize);
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
