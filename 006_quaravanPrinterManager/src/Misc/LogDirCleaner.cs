/*
 * Keeps the log directory within Config.LogDirMaxSize bytes: a thread runs one cleaning a second
 * after Start, while the starting thread sleeps until the next local midnight and then arms a
 * 24-hour timer for later runs. Each run first deletes product log files older than
 * Config.LogDeleteAfterDays days, then removes the oldest remaining file one pass at a time until
 * the total fits the limit or only three files remain. In cloud mode the persistent log path is
 * used, converted with SmallBusiness.StaticUid on small business hosts.
 */
using System;
using System.Linq;
using System.Threading;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Logger;

namespace quaravan.PrinterManager.Misc {
	internal sealed class LogDirCleaner {
		private static LogDirCleaner cleaner;

		public static void Start() {
			if (cleaner == null) {
				cleaner = new LogDirCleaner();
			}
		}

		private LogDirCleaner() {
			new Thread(DelayRun) { Name = SmallBusiness.GetNameForThread() }.Start();
		}

		private void DelayRun() {
			try {
				new Thread(() => {
					try {
						Thread.Sleep(1000);
						Run(null, null);
					} catch (Exception) {
					}
				}) { Name = SmallBusiness.GetNameForThread() }.Start();
				var now = DateTime.Now;
				var day = now.AddDays(1).Date;
				Thread.Sleep(day - now);
				var myTimer = new System.Timers.Timer();
				myTimer.Elapsed += Run;
				myTimer.Interval = 1000*60*60*24; // 24 hours
				myTimer.Enabled = true;
				myTimer.Start();
			} catch (Exception e) {
				Logger.General().Error(e);
			}
		}

		private void Run(object source, System.Timers.ElapsedEventArgs e) {
			try {
				var logpath = quaravan.ToolBox.Logger.Log.LogPath;
				if (Config.CloudMode) {
					logpath = quaravan.ToolBox.Logger.Log.LogPathPersistent;
					if (CloudManager.StartupInfo.IsSmallBusinessHost) {
						logpath = quaravan.ToolBox.Logger.Log.ConvertPathForSmallBusiness(SmallBusiness.StaticUid, logpath);
					}
				}
				long max = Config.LogDirMaxSize;
				// A limit of 0 skips the whole run, including the age-based deletion.
				if (max == 0L) {
					Logger.General().Info("LogDirCleaner disabled.");
					return;
				}
				string maxText = null;
				// Example: 5242880 shows as 5 MB, 2048 as 2 KB and 500 as 500 bytes; integer
				// division drops any remainder, so 1536 shows as 1 KB.
				if (max > (1024*1024-1)) {
					maxText = (max/(1024*1024)).ToString() + " MB";
				} else if (max > 1023) {
					maxText = (max/1024).ToString() + " KB";
				} else {
					maxText = (max).ToString() + " bytes";
				}
				Logger.General().Info("LogDirCleaner action. Cleaning now '" + logpath + "' to max size of " + maxText + ".");
				long size = 0;
				do {
					// Delete logs that are older than x given days
					new System.IO.DirectoryInfo(logpath).GetFiles(ApplicationInfo.Product.Name + "*.log").ToList().ForEach(file => {
						if (file.LastWriteTime < DateTime.Now.AddDays(-Config.LogDeleteAfterDays)) {
							file.Delete();
							Logger.General().Info("File.Deleted->" + file.Name);
						}
					});

					var info = (from file in new System.IO.DirectoryInfo(logpath).GetFiles(ApplicationInfo.Product.Name + "*.log")
						orderby file.LastWriteTime
						select file).ToList();
					// Three or fewer log files are kept whatever their size; the directory is
					// re-read each pass, so the file deleted last time is gone from the list.
					if (info.Count <= 3) {
						break;
					}
					size = info.Sum(file => file.Length);
					if (size > max) {
						info[0].Delete();
						Logger.General().Info("File.Deleted->" + info[0]);
					}
				} while ((size > max));
			} catch (Exception exception) {
				Logger.General().Error(exception);
			}
		}
	}
}
