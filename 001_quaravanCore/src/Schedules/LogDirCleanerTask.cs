/*
 * Trims the application's own log files on a schedule, first in the main log directory and, in
 * cloud mode, again in the persistent log directory. Both passes apply the same two rules to files
 * named after the product with a .log extension. Files older than LogDeleteAfterDays are deleted,
 * and then the oldest remaining files are deleted one at a time until their combined size fits
 * LogDirMaxSize. A LogDirMaxSize of zero disables the whole task, including the age-based
 * deletion. Any exception ends the run and is logged.
 */
using System;
using System.IO;
using System.Linq;

using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.Core.App;

using quaravan.ToolBox.Misc;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.Schedules
{
    internal sealed class LogDirCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                string logPath = quaravan.ToolBox.Logger.Log.LogPath;
                // Only a small-business host in cloud mode gets its log path rewritten; every
                // other setup cleans the shared LogPath.
                if (Config.CloudMode && CloudManager.StartupInfo.IsSmallBusinessHost)
                {
                    logPath = quaravan.ToolBox.Logger.Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logPath);
                }

                long maxLogDirSize = Config.LogDirMaxSize;
                if (maxLogDirSize == 0)
                {
                    Logger.System().Info("LogDirCleaner disabled.");
                    return;
                }

                // The limit is shown in whole units using integer division. For example, 5242880
                // bytes prints as "5 MB" and 1536 bytes as "1 KB", while values up to 1023 print
                // in bytes.
                string printableMaxLogDirSize;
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

                Logger.System().Info("LogDirCleaner action. Cleaning now '{0}' to max size of {1}.", logPath, printableMaxLogDirSize);
                long dirSizeGes = 0;
                DirectoryInfo di;
                // Each pass deletes expired files, lists the rest oldest first, and removes only
                // the single oldest file if the total is over the limit; the loop then repeats
                // with a fresh listing. The size rule never removes a file once three or fewer
                // remain, even above the limit. Example with a 100 MB limit and five 40 MB files:
                // the 200 MB total deletes one file and 160 MB deletes another, leaving three
                // files, so the loop stops at 120 MB.
                do
                {
                    di = new DirectoryInfo(logPath);
                    di.GetFiles(ApplicationInfo.Product.Name + "*.log").ToList()
                        .ForEach(delegate(FileInfo file)
                        {
                            if (file.LastWriteTime < DateTime.Now.AddDays(-Config.LogDeleteAfterDays))
                            {
                                file.Delete();
                                Logger.General().Info(null, "File.Deleted->" + file.Name);
                            }
                        });

                    // The directory is read again so that files just removed by the age rule are
                    // not counted.
                    var files = new DirectoryInfo(logPath).GetFiles(ApplicationInfo.Product.Name + "*.log")
                        .OrderBy(file => file.LastWriteTime).ToList();
                    if (files.Count <= 3)
                    {
                        break;
                    }

                    dirSizeGes = files.Sum(file => file.Length);
                    if (dirSizeGes > maxLogDirSize)
                    {
                        files[0].Delete();
                        Logger.General().Info(null, "File.Deleted->" + files[0]);
                    }
                } while (dirSizeGes > maxLogDirSize);

                // The persistent directory uses the same size limit and age rule; only its path
                // and the log wording differ.
                if (Config.CloudMode)
                {
                    string logPathPersistent = quaravan.ToolBox.Logger.Log.LogPathPersistent;
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        logPathPersistent = quaravan.ToolBox.Logger.Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logPathPersistent);
                    }

                    dirSizeGes = 0;
                    Logger.System().Info("LogDirCleaner action. Cleaning now '{0}' to max size of {1}.", logPathPersistent, printableMaxLogDirSize);
                    do
                    {
                        di = new DirectoryInfo(logPathPersistent);
                        di.GetFiles(ApplicationInfo.Product.Name + "*.log").ToList()
                            .ForEach(delegate(FileInfo file)
                            {
                                if (file.LastWriteTime < DateTime.Now.AddDays(-Config.LogDeleteAfterDays))
                                {
                                    file.Delete();
                                    Logger.General().Info(null, "Temporary Log File.Deleted->" + file.Name);
                                }
                            });

                        var files = new DirectoryInfo(logPathPersistent).GetFiles(ApplicationInfo.Product.Name + "*.log")
                            .OrderBy(file => file.LastWriteTime).ToList();
                        if (files.Count <= 3)
                        {
                            break;
                        }

                        dirSizeGes = files.Sum(file => file.Length);
                        if (dirSizeGes > maxLogDirSize)
                        {
                            files[0].Delete();
                            Logger.General().Info(null, "Temporary Log File.Deleted->" + files[0]);
                        }
                    } while (dirSizeGes > maxLogDirSize);
                }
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
