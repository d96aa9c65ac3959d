/*
 * Once Start has created the single instance, a thread arms a timer that every 24 hours deletes
 * files matching *_*_*.IPP in the virtual spool directory whose last write is at least one day
 * old. The first cleaning only happens when the timer first fires, 24 hours after Start, and each
 * run logs and swallows its own errors.
 */
using System;
using System.Threading;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Misc {
	internal class HpIppFileCleaner {
		private static HpIppFileCleaner cleaner;

		public static void Start() {
			if (cleaner == null) {
				cleaner = new HpIppFileCleaner();
			}
		}

		private HpIppFileCleaner() {
			new Thread(DelayRun) { Name = SmallBusiness.GetNameForThread() }.Start();
		}

		private void DelayRun() {
			try {
				var myTimer = new System.Timers.Timer();
				myTimer.Elapsed += Run;
				myTimer.Interval = 1000 * 60 * 60 * 24; // 24 hours
				myTimer.Enabled = true;
				myTimer.Start();
			} catch (Exception e) {
				Logger.General().Error(e);
			}
		}

		private void Run(object source, System.Timers.ElapsedEventArgs e) {
			try {
				// Timer events run on pool threads, so the name is set when the thread has none yet.
				if (Thread.CurrentThread.Name == null) {
					Thread.CurrentThread.Name = SmallBusiness.GetNameForThread();
				}
				var spoolDir = SpoolDir.GetVirtualSpoolDirectory();
				var dirInfo = new System.IO.DirectoryInfo(spoolDir);
				Logger.General().Info("HpIppFileCleaner Action. Cleaning now old IPP files.");
				try {
					var files = dirInfo.GetFiles("*_*_*.IPP");
					if (files.Length > 0) {
						Logger.General().Info(null, "Found {0} old files", files.Length);
					}
					foreach (var file in files) {
						// Example: a file last written at 10:00 yesterday is deleted by a run at
						// 10:00 today or later, and kept by a run at 09:59.
						if (file.LastWriteTime.AddDays(1) <= DateTime.Now) {
							file.Delete();
						}
					}
				} catch (Exception exception) {
					Logger.General().Error("HpIppFileCleaner->Error" + exception);
				}
			} catch (Exception exception) {
				Logger.General().Error(exception);
			}
		}
	}
}
