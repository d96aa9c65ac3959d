/*
 * Polls the virtual spool directory and logs which files appeared or disappeared since the
 * previous poll, comparing text snapshots of name and size. In small-business hosting there is one
 * watcher per uid in a concurrent dictionary, and otherwise a single shared instance.
 * StartDirWatcherThread loops forever, calling Watch for each watcher and then sleeping, so it
 * blocks its caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using quaravan.PrinterManager.Log;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Misc
{
    public class SpoolDirWatcher
    {
        private static bool isRunning = false;
        private static SpoolDirWatcher instance = null;
        /// <summary>
        /// Maps each small-business uid to its own watcher, so every uid keeps its own snapshot.
        /// </summary>
        private static ConcurrentDictionary<string, SpoolDirWatcher> singletonSmallBusiness = new ConcurrentDictionary<string, SpoolDirWatcher>();

        /// <summary>
        /// Entries are "name : size bytes". A file whose length changes therefore shows up as both
        /// removed and added.
        /// </summary>
        private List<string> oldFiles = new List<string>();
        private List<string> newFiles = new List<string>();
        private DateTime day = DateTime.Now;

        private SpoolDirWatcher() { }

        public static void StopSmallBusiness(string uid)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost && singletonSmallBusiness.ContainsKey(uid))
            {
                singletonSmallBusiness.TryRemove(uid, out instance);
            }
        }

        internal static SpoolDirWatcher GetInstance(string uid = null)
        {
            if (CloudManager.StartupInfo.IsSmallBusinessHost)
            {
                if (uid == null)
                {
                    // A null uid falls back to SmallBusiness.StaticUid, which the watch loop sets
                    // just before each Watch call.
                    uid = SmallBusiness.StaticUid;
                }
                if (!singletonSmallBusiness.ContainsKey(uid))
                {
                    // If another thread adds the key first, TryAdd returns false and the indexer
                    // below returns that thread's watcher, so each uid yields one watcher.
                    singletonSmallBusiness.TryAdd(uid, new SpoolDirWatcher());
                }
                return singletonSmallBusiness[uid];
            }
            else
            {
                if (instance == null) { instance = new SpoolDirWatcher(); }
                return instance;
            }
        }

        public static void StartDirWatcherThread()
        {
            //Avoid unlimited thread loop
            if (isRunning) { return; }

            try
            {
                // The flag is only cleared in finally, which runs only if the endless loop is left
                // through an exception.
                isRunning = true;

                while (true)
                {
                    if (CloudManager.StartupInfo.IsSmallBusinessHost)
                    {
                        foreach (StartupInfoData sbInfo in CloudManager.StartupInfo.SmallBusinessDatas)
                        {
                            // Set before Watch so that code reading StaticUid during this pass
                            // sees the uid being watched.
                            SmallBusiness.StaticUid = sbInfo.Uid;
                            GetInstance(sbInfo.Uid).Watch();
                        }
                    }
                    else { GetInstance().Watch(); }

                    //Slow down the loop
                    if (Config.SpoolDirWatcherSleep == 0)
                    {
                        // A setting of 0 means a 10-second pause. Any other value is passed to
                        // Thread.Sleep as milliseconds, where -1 sleeps forever and other
                        // negatives throw, ending the loop.
                        Thread.Sleep(10000);
                    }
                    else
                    {
                        Thread.Sleep(Config.SpoolDirWatcherSleep);
                    }
                }
            }
            finally
            {
                isRunning = false;
            }
        }

        public void Watch()
        {
            try
            {
                //Watch Spool Directory and list changes
                DirectoryInfo di = new DirectoryInfo(SpoolDir.GetVirtualSpoolDirectory());
                FileInfo[] files = di.GetFiles("*");

                newFiles = new List<string>();
                foreach (FileInfo fi in files)
                {
                    // "N0" adds group separators by the current culture, for example "a.spl :
                    // 1,024 bytes".
                    newFiles.Add(fi.Name + " : " + fi.Length.ToString("N0") + " bytes");
                }

                //Find new and removed files
                List<string> added = newFiles.Except(oldFiles).ToList();
                // Except compares the strings as sets: a file present in both snapshots with an
                // unchanged size is logged in neither list.
                List<string> removed = oldFiles.Except(newFiles).ToList();

                foreach (string file in added)
                {
                    Logger.General().Info(null, $"SpoolDirWatcher->Added {file}");
                }

                foreach (string file in removed)
                {
                    Logger.General().Info(null, $"SpoolDirWatcher->Removed {file}");
                }

                // Copied so that the next pass compares against this snapshot even though newFiles
                // is rebuilt.
                oldFiles = newFiles.ToList();

                //New day reset...
                if (DateTime.Now.Day != day.Day)
                {
                    oldFiles = new List<string>();
                    day = DateTime.Now;
                }
            }
            catch (Exception exception)
            {
                // The error is logged and swallowed, so the loop keeps running and oldFiles keeps
                // its last good snapshot.
                Logger.General().Error(null, $"SpoolDirWatcher->Error{exception}");
            }
        }
    }
}
