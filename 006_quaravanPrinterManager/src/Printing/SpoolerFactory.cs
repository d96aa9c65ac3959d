/*
 * Queues print release jobs per device IP address and sends them from one background worker thread
 * per address. AddJob looks up the spooler keyed by the job's DeviceIP in a shared concurrent
 * dictionary. The first job for an address creates and registers a Spooler and starts a thread
 * running its ReleaseJobs loop; later jobs only join that spooler's queue. The worker takes one
 * job at a time, reports Transfer, Printed or Error status through DataManagerConnector, sends the
 * data with RawPrint and deletes the spool file unless the job is kept. A failed job goes back
 * into the queue after a wait, until the configured spooler timeout since its first attempt has
 * passed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Net;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;

namespace quaravan.PrinterManager.Printing
{
    internal class SpoolerFactory
    {
        /// <summary>
        /// Logs only when Config.DebugSpooler is set; id is either a job ID or "Spooler_" plus the
        /// address, and is passed on as the log entry's id.
        /// </summary>
        private static void DebugJob(string id, string value)
        {
            if (Config.DebugSpooler)
                Logger.General().Info(id, "DebugSpooler " + value);
        }

        /// <summary>
        /// Static, so every caller shares one spooler, and so one worker thread, per device
        /// address; no code here removes an entry.
        /// </summary>
        private static ConcurrentDictionary<string, Spooler> SpoolerDict = new ConcurrentDictionary<string, Spooler>();

        /// <summary>
        /// Sends a job to the spooler for its device address, creating that spooler and starting
        /// its worker on the address's first job.
        /// </summary>
        public static void AddJob(ReleaseJobInfo releaseJob)
        {
            Logger.General().Info(releaseJob.DeviceIP, "Job with JobID " + releaseJob.JobID + " will be added");

            if (SpoolerDict.ContainsKey(releaseJob.DeviceIP))
            {
                SpoolerDict[releaseJob.DeviceIP].AddJob(releaseJob);
                DebugJob(releaseJob.JobID, "Added to existing spooler");
            }
            else
            {
                // The job is enqueued before the thread starts, so the worker's first pass already
                // finds it.
                Spooler spooler = new Spooler(releaseJob.DeviceIP);
                SpoolerDict.TryAdd(releaseJob.DeviceIP, spooler);

                spooler.AddJob(releaseJob);
                DebugJob(releaseJob.JobID, "Added to new spooler");

                // No reference to the thread is kept; the loop it runs only ends through an
                // exception.
                System.Threading.Thread printThread = new System.Threading.Thread(spooler.ReleaseJobs);
                printThread.Name = SmallBusiness.GetNameForThread("AddJob");
                printThread.Start();
            }
        }

        /// <summary>
        /// Holds the first-in, first-out job queue for one printer address. AddJob may run on any
        /// caller's thread while the worker thread drains the queue in ReleaseJobs.
        /// </summary>
        private class Spooler
        {
            /// <summary>
            /// A concurrent queue because producers in AddJob and the worker use it from different
            /// threads; failed jobs are re-enqueued at the tail.
            /// </summary>
            private ConcurrentQueue<ReleaseJobInfo> releaseList = new ConcurrentQueue<ReleaseJobInfo>();

            /// <summary>
            /// Target address handed to RawPrint and used as the log id.
            /// </summary>
            private string ip = "";

            /// <summary>
            /// Initialisiert eine neue Instanz der <see cref="Spooler"/> Klasse.
            /// </summary>
            /// <param name="ip"></param>
            public Spooler(string ip)
            {
                this.ip = ip;
            }

            /// <summary>
            /// Enqueues the job.
            /// </summary>
            /// <param name="releaseJob">The release job.</param>
            public void AddJob(ReleaseJobInfo releaseJob)
            {
                // A null job is not queued.
                if (releaseJob != null)
                {
                    releaseList.Enqueue(releaseJob);
                    DebugJob(releaseJob.JobID, "Enqueue");
                }
                else
                    DebugJob(releaseJob.JobID, "Enqueue not possible. ReleaseJob = null");
            }

            /// <summary>
            /// Releases the jobs.
            /// </summary>
            public void ReleaseJobs()
            {
                DebugJob("Spooler_" + ip, "ReleaseJobs start (" + releaseList.Count + " jobs)");
                try
                {
                    // An empty queue only sleeps for SpoolerInterval and polls again.
                    while (true)
                    {
                        ReleaseJobInfo info = null;
                        DebugJob("Spooler_" + ip, "ReleaseJobs while loop (" + releaseList.Count + " jobs)");

                        if (releaseList.TryDequeue(out info))
                        {
                            Logger.General().Info(ip, "Printing now " + info.JobID + ". " + releaseList.Count + " jobs are waiting in queue.");
                            // Cleared only when IPP is refused for lack of a Pro license, so that
                            // job ends as Error instead of being retried.
                            bool repeat = true;
                            try
                            {
                                // Start is set only on the first attempt (MinValue means never
                                // tried), so the timeout check below measures from the first try
                                // across all retries.
                                if (info.Process.Start == DateTime.MinValue)
                                    info.Process.Start = DateTime.Now;
                                info.Process.Status = PrintJobStatus.Transfer;
                                // Clears the error text of an earlier failed attempt before
                                // reporting Transfer.
                                info.Process.LastError = string.Empty;
                                new DataManagerConnector().SetJobStatus(info.JobID,
                                    info.Process.Status, info.Process.LastError);
                                DebugJob(info.JobID, "Status=" + info.Process.Status);
                                // A file ending in .ipp (any case, via ToUpper) or an IPPS
                                // connection needs the Pro version unless the product name is
                                // "MOPS"; otherwise the thrown exception lands in the general
                                // handler below.
                                if (info.FileName.ToUpper().EndsWith(".IPP")
                                    || info.ConnectionType == DeviceConnectionType.Ipps)
                                    if (!quaravan.PrinterManager.Misc.Config.ProVersion
                                        && ApplicationInfo.Product.Name != "MOPS")
                                    {
                                        repeat = false;
                                        throw new Exception("IPP Printing is only available in ProVersion.");
                                    }
                                // An exception from either send path skips the Printed status
                                // below and goes to the catch blocks.
                                if (info.DirectRawOrIppPrint)
                                {
                                    DebugJob(info.JobID, "RawPrint.Send started");
                                    RawPrint.Send(ip, info);
                                }
                                else
                                {
                                    DebugJob(info.JobID, "RawPrint.ChangeHeaderAndSend started");
                                    RawPrint.ChangeHeaderAndSend(ip, info);
                                }

                                info.Process.Status = PrintJobStatus.Printed;
                                info.Process.LastError = string.Empty;
                                new DataManagerConnector().SetJobStatus(info.JobID, info.Process.Status, info.Process.LastError);
                                DebugJob(info.JobID, "Status=" + info.Process.Status);

                                // The spool file is deleted only after a successful send and only
                                // when Keep is false; a failed delete is logged and leaves the
                                // Printed status as it is.
                                if (!info.Keep)
                                    try
                                    {
                                        File.Delete(SpoolDir.GetVirtualSpoolDirectory() + "\\" + info.FileName);
                                        Logger.General().Info(ip,
                                            "No keep. Deleted " + SpoolDir.GetVirtualSpoolDirectory() + "\\" +
                                            info.FileName);
                                    }
                                    catch (IOException e)
                                    {
                                        Logger.General().Error(ip, "Exception on deleting file " + e.ToString());
                                    }
                            }
                            catch (FileNotFoundException exFile)
                            {
                                // Marks the job as Error and, unlike the general handler, neither
                                // requeues it nor checks the timeout.
                                quaravan.PrinterManager.Log.Logger.General().Error(ip, exFile);
                                PrintEventLog.Error(info.JobID, exFile.Message);

                                info.Process.Status = PrintJobStatus.Error;
                                info.Process.LastError = exFile.Message;
                                new DataManagerConnector().SetJobStatus(info.JobID, info.Process.Status, info.Process.LastError);
                                DebugJob(info.JobID, "Status=" + info.Process.Status + " lastError=" + info.Process.LastError);
                            }
                            catch (Exception e)
                            {
                                quaravan.PrinterManager.Log.Logger.General().Error(ip, e);
                                PrintEventLog.Error(info.JobID, e.Message);

                                info.Process.Status = PrintJobStatus.Error;
                                info.Process.LastError = e.Message;
                                new DataManagerConnector().SetJobStatus(info.JobID, info.Process.Status, info.Process.LastError);
                                DebugJob(info.JobID, "Status=" + info.Process.Status + " lastError=" + info.Process.LastError);

                                // Both sides are in milliseconds. Example: with SpoolerTimeout
                                // 60000 and a first attempt 61 s ago, the job is failed for good
                                // with the text "SpoolerTimeout (60 s) reached".
                                if ((DateTime.Now - info.Process.Start).TotalMilliseconds >
                                    quaravan.PrinterManager.Misc.Config.SpoolerTimeout)
                                {
                                    string message = "SpoolerTimeout (" +
                                                     (quaravan.PrinterManager.Misc.Config.SpoolerTimeout / 1000).ToString() +
                                                     " s) reached. Printer IP address: " + ip;
                                    info.Process.Status = PrintJobStatus.Error;
                                    info.Process.LastError = message;
                                    new DataManagerConnector().SetJobStatus(info.JobID, info.Process.Status,
                                        info.Process.LastError);
                                    DebugJob(info.JobID, "Status=" + info.Process.Status + " lastError=" + info.Process.LastError);
                                    PrintEventLog.Error(info.JobID, message);

                                    // After a timeout the job is not requeued; it is passed to
                                    // PrintErrorThread with the reason "spooler_timeout".
                                    new DataManagerConnector().PrintErrorThread(info, "spooler_timeout");
                                }
                                else
                                {
                                    // The retried job goes to the tail, so jobs queued behind it
                                    // are sent first. SpoolerWaitError is slept even when repeat
                                    // is false, and SpoolerInterval follows at the end of the
                                    // pass, so the delay before the next job is their sum.
                                    if (repeat)
                                    {
                                        releaseList.Enqueue(info);
                                        quaravan.PrinterManager.Log.Logger.General()
                                            .Info(ip, "Adding " + info.JobID + " again to queue.");
                                    }

                                    System.Threading.Thread.Sleep(quaravan.PrinterManager.Misc.Config.SpoolerWaitError);
                                }
                            }
                        }

                        // Pause after every pass, whether a job was printed, failed or none was
                        // waiting.
                        System.Threading.Thread.Sleep(quaravan.PrinterManager.Misc.Config.SpoolerInterval);
                    }
                }
                // An abort (its AppDomain being unloaded) ends the worker: a new one started then
                // would run in the dying domain and crash the host.
                catch (Exception e) when (!(e is System.Threading.ThreadAbortException))
                {
                    // Reached when an exception escapes the per-job handlers, for example one
                    // thrown by SetJobStatus inside a catch block; the current thread ends after
                    // starting its replacement.
                    quaravan.PrinterManager.Log.Logger.General().Error(null, e);

                    // The spooler stays registered for this IP, so a new worker thread keeps
                    // draining its queue.
                    System.Threading.Thread printThread = new System.Threading.Thread(ReleaseJobs);
                    // Named the same way as the first worker started in AddJob.
                    printThread.Name = SmallBusiness.GetNameForThread("AddJob");
                    printThread.Start();
                }
            }
        }
    }
}
