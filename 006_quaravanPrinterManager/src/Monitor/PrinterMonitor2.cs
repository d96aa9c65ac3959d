using Microsoft.Win32;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Threading;

namespace quaravan.PrinterManager.Monitor
{
    /// <summary>
    /// Monitor LocalMachine WinSpool Printers
    /// Watch Windows Registry for Jobs
    /// <para>Every Printer has a different handling. (Jobs and NextJob)</para>
    /// <para>j = Is a Job with remote or raw print (no delete after job, need to check timeout)</para>
    /// <para>n = NextJob with remote or raw print to save job information</para>
    /// <para>l = LocalWinspool Job (PageCount > 0 only)</para>
    /// <para></para>
    /// <para>QueueType Average & Advanced (Spool is not active, only WinSpool and VirtualWinSpool)</para>
    /// <para>j for remote print => activated NextJob and close queue</para>
    /// <para>l for local print => activated NextJob (timeout so soft jobs are cleared)</para>
    /// <para>n for NextJob information</para>
    /// <para></para>
    /// <para>QueueType Basic (Spool & WinSpool)</para>
    /// <para>j for remote print => activated NextJob and NOT the lcal print</para>
    /// <para>l for local print => activated NextJob (timeout so soft jobs are cleared)</para>
    /// <para>n for NextJob information</para>
    /// </summary>
    internal sealed class PrinterMonitor2
    {
        private static readonly string Wow6432Node = IntPtr.Size == 8 ? @"\Wow6432Node" : "";
        private static readonly string key = @"SOFTWARE" + Wow6432Node + @"\" + ApplicationInfo.Product.Name + @"\" + @"PrinterManager";
        private static readonly string keyMonitor = @"SOFTWARE" + Wow6432Node + @"\" + ApplicationInfo.Product.Name + @"\" + @"PrinterManager\Monitor";
        private static readonly string keyMonitorLong = Registry.LocalMachine.ToString() + @"\" + keyMonitor;
        private static readonly string keyJobs = @"SOFTWARE" + Wow6432Node + @"\" + ApplicationInfo.Product.Name + @"\" + @"PrinterManager\Jobs";
        private static readonly string keyJobsLong = Registry.LocalMachine.ToString() + @"\" + keyJobs;
        private static readonly string keyWinSpool = @"SOFTWARE" + Wow6432Node + @"\" + ApplicationInfo.Product.Name + @"\" + @"PrinterManager\WinSpool";
        private static readonly string keyWinSpoolLong = Registry.LocalMachine.ToString() + @"\" + keyWinSpool;
        internal static ConcurrentDictionary<string, QueueSettings> QueueSettingsDict = new ConcurrentDictionary<string, QueueSettings>();
        public static bool QueueSettingsInitalized = false;

        public static void InitAndRun()
        {
            new Thread((ThreadStart)(() =>
            {
                try
                {
                    // Remove/Reset the Registry since it can't be filled while the ProgramData folder doesn't exist
                    using (RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key, true))
                    {
                        if (k.OpenSubKey("Monitor") != null)
                            k.DeleteSubKeyTree("Monitor");

                        if (k.OpenSubKey("Jobs") != null)
                            k.DeleteSubKeyTree("Jobs");

                        if (k.OpenSubKey("WinSpool") != null)
                            k.DeleteSubKeyTree("WinSpool");
                    }
                    // The three subkeys are recreated empty so stale signals, queue registrations
                    // and helper timestamps from an earlier run are never read.
                    Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyMonitor);
                    Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyJobs);
                    Microsoft.Win32.Registry.LocalMachine.CreateSubKey(keyWinSpool);

                    while (true)
                    {
                        try
                        {
                            #region e-WinSpool.exe
                            // Check that e-WinSpool.exe was active in the last 60 seconds
                            DateTime lastActive = DateTime.MinValue;
                            // A missing or unparsable lastActive, or one older than
                            // Config.WinSpoolTimeout, counts as the helper not running. The
                            // default is DateTime.MinValue, so the first pass after the keys are
                            // reset always starts the helper.
                            if (!DateTime.TryParse((string)Registry.GetValue(keyWinSpoolLong, "lastActive", DateTime.MinValue.ToString()), out lastActive) || DateTime.Now - lastActive > TimeSpan.FromMilliseconds(Config.WinSpoolTimeout))
                            {
                                // Start e-WinSpool.exe
                                if (!StartWinSpool())
                                {
                                    // Back off after a failed start so the helper is not killed
                                    // and restarted on every 10 ms pass.
                                    Thread.Sleep(10000);
                                }
                            }
                            #endregion

                            foreach (var name in Registry.LocalMachine.OpenSubKey(keyJobs).GetValueNames())
                            {
                                // The value is deleted before the job is dispatched, so each
                                // signal is handled at most once even if dispatching it throws.
                                using (RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyJobs, true))
                                {
                                    try
                                    {
                                        if (k != null)
                                            k.DeleteValue(name);
                                    }
                                    catch (Exception) { }    // Value can not exist
                                }

                                var split = name.Split('\x02');
                                string queueName = split[0];
                                // Each job value name holds the queue name and a numeric id
                                // separated by '\x02'. A name without the separator or with a
                                // non-numeric id throws here and ends the whole pass of this loop
                                // iteration; the remaining names are picked up on the next
                                // iteration.
                                int winspoolerID = int.Parse(split[1]);
                                QueueSettings qs = null;
                                try
                                {
                                    qs = QueueSettingsDict[queueName];
                                }
                                catch (Exception) { }// Key can be changed while we are accessing it

                                if (qs == null)
                                {
                                    // Wait until QueueSettings are generated
                                    Thread.Sleep(1000);
                                    // If the queue still has no settings after one second, the
                                    // indexer throws and the outer catch logs it; the signal value
                                    // is already deleted by then, so that job signal is lost.
                                    qs = QueueSettingsDict[queueName];
                                }

                                // Only Direct and Virtual queues with an active cleaner
                                // go to QueueCleaner; every other queue type, and those without a
                                // cleaner, go to JobHandler on a thread of their own.
                                if (qs.queueType == QueueType.Direct || qs.queueType == QueueType.Virtual)
                                {
                                    // QueueCleaner is active so we don't need to abort the job
                                    if (qs.cleaner)
                                    {
                                        Logger.General().Info(winspoolerID, "NewJob for " + queueName + " (" + qs.queueType.ToString() + ") with QueueCleaner.");
                                        QueueCleaner.NewJobEvent(queueName);
                                        continue;
                                    }
                                }
                                Logger.General().Info(winspoolerID, "NewJob for " + queueName + " (" + qs.queueType.ToString() + ")");
                                // One thread per job keeps a slow handler from delaying the
                                // polling of the Jobs key. queueName, qs and winspoolerID are
                                // declared inside the loop body, so each thread captures its own
                                // values.
                                new Thread((ThreadStart)(() =>
                                {
                                    try
                                    {
                                        JobHandler.NewJobEventHandler(queueName, qs.queueType, winspoolerID);
                                    }
                                    catch (Exception ex) { Logger.General().Error(winspoolerID, ex); }

                                }))
                                { Name = SmallBusiness.GetNameForThread() }.Start();

                            }
                        }
                        catch (Exception ex) { Logger.General().Error(ex); }

                        // A 10 ms poll interval keeps job latency low; the registry is read
                        // roughly a hundred times a second.
                        Thread.Sleep(10);
                    }

                }
                catch (Exception ex) { Logger.General().Error(ex); }
            }))
            { Name = SmallBusiness.GetNameForThread() }.Start();
        }
        #region Making sure e-WinSpool.exe is running...
        private static bool StartWinSpool()
        {
            string exe = "e-WinSpool.exe";
            // Make sure that e-WinSpool is not running
            try
            {
                // Any process whose name starts with "e-winspool" is killed first, so only one
                // helper instance can write to the registry keys.
                var processes = Process.GetProcesses().Where(p => p.ProcessName.ToLower().StartsWith("e-winspool")).ToList();
                if (processes != null && processes.Count > 0)
                {
                    foreach (var p in processes)
                    {
                        Logger.General().Error("Found running e-WinSpool.exe with ID=" + p.Id + ". Killing process now");
                        p.Kill();
                    }
                }

            }
            catch (Exception ex) { Logger.General().Error(ex); }

            Logger.General().Info("Starting e-WinSpool.exe");

            var processInfo = new ProcessStartInfo();
            processInfo.UseShellExecute = false;
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardError = true;
            // Windows finds the helper in the program folder first; Mono looks only in the current one.
            processInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + exe;
            processInfo.Arguments = "";
            var process = new Process { StartInfo = processInfo };
            process.Start();
            // The helper gets only 100 ms to write lastActive. A slower start is reported as a
            // failure, even though the process may still be running; the next check in the loop
            // then kills and restarts it.
            Thread.Sleep(100);

            DateTime lastActive = DateTime.MinValue;
            if (!DateTime.TryParse((string)Registry.GetValue(keyWinSpoolLong, "lastActive", DateTime.MinValue.ToString()), out lastActive) || DateTime.Now - lastActive > TimeSpan.FromMilliseconds(Config.WinSpoolTimeout))
            {
                Logger.General().Error("e-WinSpool is not running");
                return false;
            }
            else
            {
                Logger.General().Info("e-WinSpool started");
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Existing settings are dropped first so that QueueSettings.Add always starts from a clean
        /// entry. While the settings are removed, the job loop may briefly find no settings for
        /// this queue and fall into its one-second wait.
        /// </summary>
        public static void AddOrChangePrinterMonitor(string name, QueueType type, bool rawPrint)
        {
            Logger.General().Info(name, "queue='" + name + "' type='" + type.ToString() + "'" + (rawPrint ? " (RawPrint)" : " (no RawPrint)"));

            #region Remove "current dictionary" values
            if (QueueSettingsDict.ContainsKey(name))
            {
                QueueSettings queueSettings = null;
                QueueSettingsDict.TryRemove(name, out queueSettings);
            }
            #endregion

            #region WinSpool
            if (type == QueueType.Direct)
            {
                if (rawPrint)
                {
                    // Raw print on a Direct queue keeps the queue paused and lets QueueCleaner
                    // handle its jobs. Without raw print, the queue is resumed and any cleaner for
                    // it is stopped.
                    QueueSettings.Add(name, type, rawPrint, true);
                    AddToWinSpool(name, type);
                    PauseQueue(name);
                    new QueueCleaner(name, type).StartThread();
                }
                else
                {
                    QueueSettings.Add(name, type, rawPrint, false);
                    AddToWinSpool(name, type);
                    ResumeQueue(name);
                    QueueCleaner.StopThread(name);

                }
            }
            #endregion

            #region VirtualWinSpool
            if (type == QueueType.Virtual)
            {
                QueueSettings.Add(name, type, rawPrint, true);
                // A Virtual queue is paused before it is registered with the helper; a Direct queue
                // is registered first, then paused.
                PauseQueue(name);
                AddToWinSpool(name, type);
                new QueueCleaner(name, type).StartThread();
            }
            #endregion

            #region Spool
            if (type == QueueType.EbxDirect)
            {
                QueueSettings.Add(name, type, rawPrint, true);
                PauseQueue(name);
                // With Config.OnlyUseVirtualQueueCleaner set, the helper is not told about EbxDirect
                // queues at all, so only the cleaner sees their jobs.
                if (Config.OnlyUseVirtualQueueCleaner)
                    RemoveFromWinSpool(name);
                else
                    AddToWinSpool(name, type);
                new QueueCleaner(name, type).StartThread();
            }
            #endregion
        }


        private static void ResumeQueue(string name)
        {
            try
            {
                using (PrintQueue printQueue = GetPrintQueue(name, true))
                {
                    if (printQueue != null && printQueue.IsPaused) { printQueue.Resume(); Logger.General().Info(name, "Queue resumed."); }
                }
            }
            catch (Exception ex) { Logger.General().Error(name, "Queue can't be paused. Error: " + ex); }
        }
        private static void PauseQueue(string name)
        {
            try
            {
                using (PrintQueue printQueue = GetPrintQueue(name, true))
                {
                    if (printQueue != null && !printQueue.IsPaused) { printQueue.Pause(); Logger.General().Info(name, "Queue paused."); }
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(name, "Queue can't be paused. Error: " + ex);
            }
        }

        private static void AddToWinSpool(string name, QueueType type)
        {
            // Registering a queue only writes its type under the Monitor key; the helper reads
            // that key to decide which queues to watch.
            Microsoft.Win32.Registry.SetValue(keyMonitorLong, name, type.ToString());
        }
        private static void RemoveFromWinSpool(string name)
        {
            using (RegistryKey k = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyMonitor, true))
            {
                if (k != null)
                {
                    try
                    {
                        k.DeleteValue(name);
                    }
                    catch (Exception) { }    // Value can not exist
                }
            }
        }

        public static void StopPrinterMonitor(string name)
        {
            int n = 10;
            // Waits at most about 10 seconds for the settings to be filled. If they are still not
            // filled after that, nothing is stopped and the queue stays registered.
            while (!QueueSettingsInitalized)
            {
                Logger.General().Error("PrinterMonitorDict not initalized.");
                Thread.Sleep(1000); // Wait until PrinterMonitorDict is fille
                n--;
                if (n == 0)
                    break;
            }
            if (!QueueSettingsInitalized)
                return;

            // Unregistering from the helper before resuming the queue means new jobs on it are no
            // longer signalled once it starts printing again.
            RemoveFromWinSpool(name);
            QueueCleaner.StopThread(name);
            try
            {
                ResumeQueue(name);
            }
            catch (Exception ex) { Logger.General().Error(name, ex); }
            try
            {
                QueueSettings queueSettings = null;
                QueueSettingsDict.TryRemove(name, out queueSettings);
            }
            catch (Exception ex) { Logger.General().Error(name, ex); }

        }

        public static PrintQueue GetPrintQueue(string name, bool administratePrinter = false)
        {
            if (administratePrinter)
                return new PrintQueue(GetLocalPrintServer(), name, PrintSystemDesiredAccess.AdministratePrinter);
            return new PrintQueue(GetLocalPrintServer(), name);
        }

        static LocalPrintServer lpsStatic = null;
        /// <summary>
        /// With Config.StaticLocalPrintServer, one shared instance is cached and reused. Callers
        /// then must not dispose it, yet GetPrintQueue passes it to a PrintQueue that is disposed
        /// on its own.
        /// </summary>
        public static LocalPrintServer GetLocalPrintServer()
        {
            if (Config.StaticLocalPrintServer)
            {
                if (lpsStatic == null)
                {
                    // Each attempt waits one second, so creating a server can block for about 30
                    // seconds before it gives up and returns null.
                    for (int i = 0; i < 30; i++)     // Try it up to 30 times
                    {
                        try
                        {
                            lpsStatic = new LocalPrintServer();
                            if (Config.LocalPrintServerUseRefresh)
                                lpsStatic.Refresh();
                            return lpsStatic;
                        }
                        catch (Exception ex) { Logger.General().Error(ex); }
                        Logger.General().Error("Can't get static LocalPrintServer. Try=" + i);
                        Thread.Sleep(1000);
                    }
                    Logger.General().Error("Can't get static LocalPrintServer. lpsStatic = null");
                    lpsStatic = null;
                }
                else if (Config.LocalPrintServerUseRefresh)
                {
                    for (int i = 0; i < 30; i++)     // Try it up to 30 times
                    {
                        try
                        {
                            lpsStatic.Refresh();
                            return lpsStatic;
                        }
                        catch (Exception ex) { Logger.General().Error(ex); }
                        Logger.General().Error("Can't refresh static LocalPrintServer. Try=" + i);
                        Thread.Sleep(1000);
                    }
                }
                // If all 30 refresh attempts fail, the stale cached instance is returned anyway.
                return lpsStatic;
            }

            LocalPrintServer ps2 = null;
            for (int i = 0; i < 30; i++)     // Try it up to 30 times
            {
                try
                {
                    ps2 = new LocalPrintServer();
                    if (Config.LocalPrintServerUseRefresh)
                        ps2.Refresh();
                    return ps2;
                }
                catch (Exception ex) { Logger.General().Error(ex); }
                Logger.General().Error("Can't get LocalPrintServer. Try=" + i);
                Thread.Sleep(1000);
            }
            // Still null after 30 failed attempts; PrintQueue construction in GetPrintQueue then
            // throws, and PauseQueue and ResumeQueue log that as an error.
            return ps2;

        }
    }
}
