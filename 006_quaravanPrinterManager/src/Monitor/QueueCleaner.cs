/*
 * Runs one background thread per print queue that, pass after pass, pauses the queue and hands
 * each job that has finished spooling and is old enough to JobHandler.ProcessNewJob. A static
 * dictionary keyed by queue name records running cleaners: Run adds its instance at start and
 * removes it when its loop ends, and StartThread and StopThread consult it. StopThread ends a
 * cleaner by setting its stop flag and waiting for that removal, while NewJobEvent adjusts the
 * counter that throttles how often direct queues are scanned. Intervals and timeouts come from
 * Config.
 */
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Printing;
using System.Threading;

namespace quaravan.PrinterManager.Monitor
{
    sealed internal class QueueCleaner
    {
        private string queueName = null;
        /// <summary>
        /// Shared by all instances and holds at most one cleaner per queue name; TryAdd ignores a
        /// second add for the same name.
        /// </summary>
        private static ConcurrentDictionary<string, QueueCleaner> threads = new ConcurrentDictionary<string, QueueCleaner>();
        private QueueType queueType;
        /// <summary>
        /// Set by StopThread from another thread, or by Run itself when the queue cannot be opened;
        /// Run checks it before each pass and before each job.
        /// </summary>
        public bool stop = false;

        // for direct Printer we need a throttling of the checking - Windows/SPOOL is able to crash in some cases, otherwise
        private int directCounter = -1 ;

        public QueueCleaner(string queueName, QueueType queueType)
        {
            this.queueName = queueName;
            this.queueType = queueType;
        }

        /// <summary>
        /// Starts Run on a new named thread unless a cleaner for this queue is already registered;
        /// the registration itself happens inside Run on the new thread, not here.
        /// </summary>
        public void StartThread()
        {
            if (!threads.ContainsKey(queueName))
            {
                Logger.General().Info(queueName, "Starting QueueCleaner for queueName='" + queueName + "' (" + queueType.ToString() + ")");
                new Thread(this.Run) { Name = SmallBusiness.GetNameForThread() }.Start();
            }
            else
            {
                Logger.General().Info(queueName, "Starting QueueCleaner for queueName='" + queueName + "' (" + queueType.ToString() + ") is already running.");
            }
        }

        /// <summary>
        /// Polls every 100 ms, up to 50 times (about 5 seconds), for Run to remove its entry, then
        /// returns whether or not the thread has ended. A queue with no registered cleaner is
        /// ignored.
        /// </summary>
        public static void StopThread(string queueName)
        {
            if (threads.ContainsKey(queueName))
            {
                Logger.General().Info(queueName, "Stopping QueueCleaner for queueName='" + queueName + "'.");
                threads[queueName].stop = true;
                int i = 50;
                while (threads.ContainsKey(queueName))
                {
                    Thread.Sleep(100);
                    i--;
                    if (i == 0)
                    {
                        break;
                    }
                }
                Logger.General().Info(queueName, "Stopping QueueCleaner for queueName='" + queueName + "' done.");
            }
        }

        /// <summary>
        /// for direct Printer we have perhaps a job after some retries - for Winspool we have delays in the job information, so Queue Cleaner is very important there!
        /// </summary>
        public static void NewJobEvent(string queueName)
        {
            // Setting -3 makes a direct queue's next three passes each scan: Run increments it to
            // -2, -1 and 0, all of which pass the <= 0 check. Virtual queues reset the counter
            // every pass, so it has no effect there.
            if (threads.ContainsKey(queueName))
            {
                threads[queueName].directCounter = -3;
            }
        }

        //thread
        private void Run()
        {
            try
            {
                threads.TryAdd(queueName, this);
                Stopwatch swGetPrintJobs = new Stopwatch();
                Stopwatch swGetPrintJobsRefresh = new Stopwatch();

                try
                {
                    // The queue handle is opened once, reused for every pass and disposed when the
                    // loop ends.
                    using (PrintQueue printQueue = PrinterMonitor2.GetPrintQueue(queueName, true))
                    {
                        while (!stop)
                        {
                            // Sets stop without leaving the current pass; the scan is skipped by
                            // the null check below and the loop ends after the sleep.
                            if (printQueue == null)
                            {
                                Logger.General().Error(queueName, "PrintQueue == null. Stoping QueueCleaner");
                                stop = true;
                            }

                            // Starting from -1, a direct queue's first pass scans at 0; the
                            // counter then climbs each pass and returns to 0 on reaching
                            // Config.DirectQueueCleanerCounter. With a value of 5 the queue is
                            // scanned on passes 1, 6, 11 and so on. Types that are neither direct
                            // nor virtual never change the counter, so they scan every pass.
                            if (queueType == QueueType.Direct || queueType == QueueType.IppDirect || queueType == QueueType.EbxDirect)
                            {
                                directCounter++;
                            }
                            if (directCounter >= Config.DirectQueueCleanerCounter)
                            {
                                directCounter = 0;
                            }

                            if (queueType == QueueType.Virtual)
                            {
                                directCounter = 0;
                            }
                            
                            if (printQueue != null && directCounter <= 0)
                            {
                                if (Config.QueueCleanerExtraLogging)
                                {
                                    swGetPrintJobs.Reset();
                                    swGetPrintJobs.Start();
                                }
                                // The collection is disposed by this using and each job info by
                                // the using in the processing loop.
                                using (PrintJobInfoCollection pjic = printQueue.GetPrintJobInfoCollection())
                                {
                                    if (Config.QueueCleanerExtraLogging) Logger.General().Info(queueName, "printQueue.GetPrintJobInfoCollection (" + swGetPrintJobs.ElapsedMilliseconds + " ms)");
                                    try
                                    {
                                        if (Config.QueueCleanerUseRefresh)
                                        {
                                            if (Config.QueueCleanerExtraLogging)
                                            {
                                                swGetPrintJobsRefresh.Reset();
                                                swGetPrintJobsRefresh.Start();
                                            }
                                            printQueue.Refresh();
                                            if (Config.QueueCleanerExtraLogging) Logger.General().Info(queueName, "printQueue.Refresh (" + swGetPrintJobsRefresh.ElapsedMilliseconds + " ms)");
                                        }
                                        // The queue is paused on every scan where it is not
                                        // already paused, and nothing here resumes it; a failure
                                        // in Refresh or Pause is logged and the job scan still
                                        // goes ahead.
                                        if (!printQueue.IsPaused)
                                        {
                                            printQueue.Pause();
                                            Logger.General().Info(queueName, "Queue paused.");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.General().Error(printQueue.Name, ex);
                                    }

                                    // The logging pass walks the same collection first and
                                    // leaves each job info open for the processing loop below,
                                    // which disposes it.
                                    if (Config.LogAllPrintJobs)
                                    {
                                        // Tracks whether any job was logged, so an empty queue
                                        // produces one explanatory line.
                                        bool anyProcessed = false;
                                        foreach (PrintSystemJobInfo pji in pjic)
                                        {
                                            try
                                            {
                                                if (pji != null && Config.LogAllPrintJobs)
                                                {
                                                    Logger.General().Info(queueName, "LogAllPrintJobs: ID=" + pji.JobIdentifier + " Status=" + pji.JobStatus + " Submitted=" + pji.TimeJobSubmitted + " Page="+pji.NumberOfPages + " Submitter="+pji.Submitter + " Name="+pji.Name);
                                                    anyProcessed = true;
                                                }
                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }
                                        if (!anyProcessed)
                                        {
                                            Logger.General().Info(queueName, "LogAllPrintJobs: no Jobs found in queue '" + queueName + "'");
                                        }
                                    }


                                    foreach (PrintSystemJobInfo pji in pjic)
                                    {
                                        using (pji)
                                        {
                                            if (stop)
                                            {
                                                break;
                                            }
                                            try
                                            {
                                                // Jobs still spooling are only logged and left for a
                                                // later pass.
                                                if (pji != null && !pji.IsSpooling)
                                                {
                                                    Logger.General().Info(pji.JobIdentifier, "Old Job '" + pji.Name + "' (" + pji.JobIdentifier + ") in queue '" + queueName + "'");
                                                    // The job's age comes from its spool file's last
                                                    // write time, not the submission time; a missing
                                                    // file reports a time far in the past, so the job
                                                    // counts as old.
                                                    string jobFile = SpoolDir.GetSpoolDirectory() + "\\" + Tools.GetJobFileName(pji.JobIdentifier);
                                                    TimeSpan t = DateTime.Now - new FileInfo(jobFile).LastWriteTime;
                                                    // Virtual and EbxDirect queues use the virtual
                                                    // timeout, the other types the direct one; both are
                                                    // compared in milliseconds.
                                                    int timeout = (queueType == QueueType.Virtual || queueType == QueueType.EbxDirect) ?
                                                        Config.VirtualQueueCleanerTimeout : Config.DirectQueueCleanerTimeout;
                                                    if (t.TotalMilliseconds < timeout)
                                                    {
                                                        Logger.General().Info(pji.JobIdentifier, "Old Job '" + pji.Name + "' (" + pji.JobIdentifier + ") in queue '" + queueName + "'. Job is " + t.TotalMilliseconds + " ms old. Will not process this job now.");
                                                        // The first job that is too young ends processing
                                                        // for this pass, so jobs after it in the collection
                                                        // also wait for the next scan.
                                                        break;
                                                    }
                                                    Logger.General().Info(pji.JobIdentifier, "Old Job '" + pji.Name + "' (" + pji.JobIdentifier + ") in queue '" + queueName + "'. Will process this job now.");
                                                    JobHandler.ProcessNewJob(pji, queueType, queueName);
                                                }
                                                else
                                                {
                                                    Logger.General().Info(pji.JobIdentifier, "Old Job '" + pji.Name + "' (" + pji.JobIdentifier + ") in queue '" + queueName + "' is still spooling.");
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failure on one job is logged and the loop moves
                                                // on to the next job.
                                                Logger.General().Error(null, ex);
                                            }
                                        }
                                    }
                                }
                            }
                            // The wait gets random jitter: with a wait of 1000 ms a virtual queue
                            // sleeps 1000 to 1099 ms and any other queue 1000 to 1499 ms, since
                            // Next returns values below its argument.
                            if (queueType == QueueType.Virtual)
                            {
                                Thread.Sleep(Config.VirtualQueueCleanerWait + (new Random()).Next(Config.VirtualQueueCleanerWait/10));
                            }
                            else
                            {
                                Thread.Sleep(Config.DirectQueueCleanerWait + (new Random()).Next(Config.DirectQueueCleanerWait/2));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This catch sits outside the while, so any exception in the loop ends the
                    // cleaner; the entry is still removed below.
                    Logger.General().Error(null, ex);
                }

                Logger.General().Info(queueName, "stopped QueueCleaner '" + queueName + "'");
                QueueCleaner toRemove = null;
                // Removing the entry lets StopThread's wait finish and lets StartThread start a
                // new cleaner for this queue.
                threads.TryRemove(queueName, out toRemove);
            }
            catch (Exception ex)
            {
                Logger.General().Error(null, ex);
            }
        }
    }
}
