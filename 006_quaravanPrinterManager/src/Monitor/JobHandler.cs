/*
 * Takes newly arrived print jobs from two sources, the Windows spooler through System.Printing and
 * IPP jobs held as files, and decides what happens to each. The entry methods check that the job's
 * spool file exists, is readable and is not empty, then drop jobs whose names match the configured
 * ignore lists. FireNewJobEventAndProcessResponse, where both paths meet, reads the PjlHeader and
 * sends the job to DataManagerConnector.NewJobEvent. Depending on the response it cancels the job,
 * copies or moves its file, resumes it, or leaves it alone. Spooler jobs are paused on arrival and
 * canceled through the spooler, while IPP jobs are "canceled" by deleting their file and removing
 * them from IppServerHandler.
 */
using quaravan.PmBridge.GetFromDM.Data;
using quaravan.PmBridge.Misc;
using Config = quaravan.PrinterManager.Misc.Config;
using quaravan.PrinterManager.Log;
using quaravan.PrinterManager.Misc;
using quaravan.PrinterManager.Net;
using quaravan.PrinterManager.Printing;
using quaravan.ToolBox.Misc;
using System;
using System.IO;
using System.Printing;
using System.Threading;

namespace quaravan.PrinterManager.Monitor
{
    /// <summary>
    /// Holds no state: every member is static, and each call works from the queue name, the job id
    /// and the shared spool directories.
    /// </summary>
    class JobHandler
    {
        // for Spooler Jobs only
        public static void NewJobEventHandler(string queueName, QueueType type, int winspoolerID)
        {
            // This runs as an event handler, so every exception is caught and logged rather than
            // passed to the code that raised the event.
            try
            {
                Logger.General().Info(winspoolerID + "", "NewJobEvent Queue: " + queueName);

                // GetPrintQueue may return null, which is logged below; the queue is disposed when
                // the handler finishes.
                using (var printer = PrinterMonitor2.GetPrintQueue(queueName))
                {
                    if (printer != null)
                    {
                        // The file's existence is only logged here, because it may not have been
                        // written yet when the event fires. ProcessNewJob checks it again after
                        // spooling has finished.
                        var spoolFilePath = SpoolDir.GetSpoolDirectory() + "\\" + Tools.GetJobFileName(winspoolerID);

                        if (!File.Exists(spoolFilePath))
                        {
                            Logger.General().Info(winspoolerID, "new JobEvent. new Spoolfile " + spoolFilePath + " does not exist yet. Queue: " + queueName);
                        }
                        else
                        {
                            Logger.General().Info(winspoolerID, "new JobEvent. new Spoolfile " + spoolFilePath + " does already exist. Queue: " + queueName);
                        }

                        using (var job = printer.GetJob(winspoolerID))
                        {
                            if (job != null)
                            {
                                Logger.General().Info(winspoolerID + "", "ProcessNewJob start. Queue: " + queueName);
                                // The job stays open in this using block while ProcessNewJob
                                // pauses, polls and possibly cancels it.
                                ProcessNewJob(job, type, queueName);
                            }
                            else
                                Logger.General().Error(winspoolerID + "", "PrintSystemJobInfo == null. Queue: " + queueName);
                        }
                    }
                    else
                        Logger.General().Error(winspoolerID, "Printer == null. Queue: " + queueName);
                }
            }
            catch (Exception ex)
            {
                Logger.General().Error(winspoolerID, "Queue: " + queueName + " Exception: " + ex);
            }
        }

        /// <summary>
        /// Expects a non-null spooler job. Every early return before
        /// FireNewJobEventAndProcessResponse either cancels the job or leaves it paused for
        /// something else to deal with.
        /// </summary>
        public static void ProcessNewJob(PrintSystemJobInfo job, QueueType type, string queueName)
        {
            // The counter goes up for every arriving job, including those later ignored or
            // canceled.
            Tools.SetJobCounter();

            // A job that has already completed but is still kept in the queue is only removed. No
            // event is fired for it and it is never paused.
            if (job.IsCompleted && job.IsRetained == true)
            {
                Logger.General().Info(job.JobIdentifier, "Completed and Retained job -> Cancel. Queue: " + queueName);
                job.Cancel();
            }
            else
            {
                job.Pause(); // wir halten den Job sofort an, da wir ihn ja entweder direkt weiterreichen oder löschen

                // The pause above comes before the spooling wait, so the spooler cannot start
                // printing while the decision is pending.
                Logger.General().Info(job.JobIdentifier, "Status=" + job.JobStatus + " job.Name=" + job.Name + " Queue: " + queueName);
                // Polls every 500 ms with Refresh so that IsSpooling is current. There is no
                // timeout, so a job that stays in the spooling state keeps this thread here.
                while (job.IsSpooling)
                {
                    Thread.Sleep(500);
                    job.Refresh();
                    Logger.General().Info(job.JobIdentifier, "Status=" + job.JobStatus + " job.Name=" + job.Name + " Queue: " + queueName);
                }
                // The path is built again now that spooling is done, because only at this point is
                // the file expected to be complete.
                string file = SpoolDir.GetSpoolDirectory() + "\\" + Tools.GetJobFileName(job.JobIdentifier);

                if (!File.Exists(file))
                {
                    Logger.General().Error(job.JobIdentifier, "Can't find spool file " + file + " Queue: " + queueName);
                    // Returns without canceling, so the job remains paused in the queue.
                    return;
                }
                else
                {
                    // CheckIfFileIsReadable makes up to 10 attempts one second apart, so an
                    // unreadable file can delay this thread by about ten seconds before the job is
                    // canceled.
                    if (!CheckIfFileIsReadable(job.JobIdentifier + "", file))
                    {
                        Logger.General().Error(job.JobIdentifier, "Spool file " + file + " is not readable. Queue: " + queueName);
                        job.Cancel();
                        return;
                    }

                    var infoJob = new FileInfo(file);
                    // A zero-byte spool file has nothing to print, so the job is canceled instead
                    // of being reported.
                    if (infoJob.Length == 0)
                    {
                        Logger.General().Error(job.JobIdentifier, "File size of spool file = 0. Job will be canceled. Queue: " + queueName);
                        job.Cancel();
                        return;
                    }
                    else
                        Logger.General().Info(job.JobIdentifier, "File size of spool file = " + infoJob.Length + " Queue: " + queueName);
                }

                // check if job is a 'small job'
                try
                {
                    // The setting is a comma-separated list that is not trimmed, so spaces become
                    // part of each ending. For example, "x,.tmp" matches the name "report.tmp" on
                    // its second entry, but ", .tmp" would only match names ending in " .tmp".
                    if (!string.IsNullOrEmpty(Config.IgnoreJobsEndsWith))
                    {
                        var ignoredEndings = new System.Collections.Generic.List<string>(Config.IgnoreJobsEndsWith.Split(','));
                        foreach (string ending in ignoredEndings)
                        {
                            if (job.Name.EndsWith(ending))
                            {
                                Logger.General().Info(job.JobIdentifier, "Job ignored because name ('" + job.Name + "') ends with one of these strings '" + Config.IgnoreJobsEndsWith + "' Queue: " + queueName);
                                // Ignored spooler jobs are neither canceled nor reported; they
                                // stay paused. The IPP path deletes ignored jobs instead.
                                return;
                            }
                        }
                    }

                    // Uses exact, case-sensitive equality with each untrimmed comma-separated
                    // entry.
                    if (!string.IsNullOrEmpty(Config.IgnoreJobs))
                    {
                        var ignoredNames = new System.Collections.Generic.List<string>(Config.IgnoreJobs.Split(','));
                        foreach (string ignoredName in ignoredNames)
                        {
                            if (job.Name == ignoredName)
                            {
                                Logger.General().Info(job.JobIdentifier, "Job ignored because name ('" + job.Name + "') equals one of these strings '" + Config.IgnoreJobs + "'  Queue: " + queueName);
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while filtering is only logged, and the job still goes on to the
                    // event below.
                    Logger.General().Error(null, ex);
                }

                // Passes a null IPP job, which tells FireNewJobEventAndProcessResponse to take the
                // spooler path.
                FireNewJobEventAndProcessResponse(job, null, type, file);
            }
        }


        /// <summary>
        /// Runs the same checks as ProcessNewJob on an IPP job, but every rejection goes through
        /// PrintJobCancel. That deletes the job's file and removes it from IppServerHandler, so
        /// rejected IPP jobs are not left behind.
        /// </summary>
        public static void ProcessNewIppJob(IppJob ippJob)
        {
            Tools.SetJobCounter();
            // The queue type is looked up by queue name and later decides which branch of the
            // response handling applies.
            var type = IppServerHandler.GetQueueType(ippJob.QueueName);

            if (!File.Exists(ippJob.PrintJobFile))
            {
                Logger.General().Error(ippJob.IppJobId, "Can't find spool file " + ippJob.PrintJobFile + " Queue: " + ippJob.QueueName);
                PrintJobCancel(ippJob.IppJobId, null, ippJob);
                return;
            }

            if (!CheckIfFileIsReadable(ippJob.IppJobId, ippJob.PrintJobFile))
            {
                Logger.General().Error(ippJob.IppJobId, "Spool file " + ippJob.PrintJobFile + " is not readable. Queue: " + ippJob.QueueName);
                PrintJobCancel(ippJob.IppJobId, null, ippJob);
                return;
            }

            // Uses the job's recorded Size rather than the length of the file on disk.
            if (ippJob.Size == 0)
            {
                Logger.General().Error(ippJob.IppJobId, "IppJob size = 0. Queue: " + ippJob.QueueName);
                PrintJobCancel(ippJob.IppJobId, null, ippJob);
                return;
            }
            Logger.General().Info(ippJob.IppJobId, "IppJob size = " + ippJob.Size + " Queue: " + ippJob.QueueName + " Type=" + type);


            // check if job is a 'small job'
            try
            {
                if (!string.IsNullOrEmpty(Config.IgnoreJobsEndsWith))
                {
                    var ignoredEndings = new System.Collections.Generic.List<string>(Config.IgnoreJobsEndsWith.Split(','));
                    foreach (string ending in ignoredEndings)
                    {
                        if (ippJob.JobName.EndsWith(ending))
                        {
                            Logger.General().Info(ippJob.IppJobId, "Job ignored because name ('" + ippJob.JobName + "') ends with one of these strings '" + Config.IgnoreJobsEndsWith + "' Queue: " + ippJob.QueueName);
                            // Unlike the spooler path, an ignored IPP job is deleted.
                            PrintJobCancel(ippJob.IppJobId, null, ippJob);
                            return;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(Config.IgnoreJobs))
                {
                    var ignoredNames = new System.Collections.Generic.List<string>(Config.IgnoreJobs.Split(','));
                    foreach (string ignoredName in ignoredNames)
                    {
                        if (ippJob.JobName == ignoredName)
                        {
                            Logger.General().Info(ippJob.IppJobId, "Job ignored because name ('" + ippJob.JobName + "') equals one of these strings '" + Config.IgnoreJobs + "'  Queue: " + ippJob.QueueName);
                            PrintJobCancel(ippJob.IppJobId, null, ippJob);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the spooler path, a filtering error is logged and the job is still
                // reported.
                Logger.General().Error(null, ex);
            }

            // Passes a null spooler job, so the file is treated as IPP and virtual files get the
            // .IPP extension.
            FireNewJobEventAndProcessResponse(null, ippJob, type, ippJob.PrintJobFile);
        }

        /// <summary>
        /// Callers pass exactly one of spoolerJob or ippJob as non-null. The order of the else-if
        /// chain sets priority: Delete, then MoveToDirectQueue, MoveToVirtualJobId, a direct
        /// resume, instant print, and finally a JobID with a matching queue type. Anything else
        /// leaves the job untouched.
        /// </summary>
        static void FireNewJobEventAndProcessResponse(PrintSystemJobInfo spoolerJob, IppJob ippJob, QueueType type, string printJobFile)
        {
            IppServerStarter.GarbageCollect();

            // Both are declared outside the try so the catch blocks can still log the id and
            // document name.
            string idToLog = string.Empty;
            string docName = string.Empty;

            try
            {
                // Whether the job is IPP depends only on ippJob being non-null; it also picks the
                // file extension and the way the job is canceled.
                bool ipp = ippJob != null;
                idToLog = ipp ? ippJob.IppJobId : spoolerJob.JobIdentifier + "";
                docName = ipp ? ippJob.JobName : spoolerJob.Name;

                // The IPP job is passed along with the file path. An empty Language is read as
                // "neither PCL nor PostScript", as the error below says.
                var pjl = new PjlHeader().ReadPjlHeader(printJobFile, ippJob);

                // The language check applies only when OnlyAllowPclAndPS is set; otherwise jobs
                // with no detected language go on to NewJobEvent.
                if (Config.OnlyAllowPclAndPS && string.IsNullOrEmpty(pjl.Language))
                {
                    Logger.General().Error(idToLog, "No Pcl or PS job. Canceling print job (" + (string.IsNullOrWhiteSpace(docName) ? "no document name" : docName) + ")");
                    PrintJobCancel(idToLog, spoolerJob, ippJob);
                    return;
                }

                // A SocketException from this call goes to the first catch, which leaves the job
                // as it is.
                NewJobEventResponse response = new DataManagerConnector().NewJobEvent(spoolerJob, ippJob, pjl, printJobFile);

                // Only fields that are set get logged. For example, Delete=true and JobID "17"
                // produce "NewJobEvent result--> Delete=True JobID=17 ".
                string log = "NewJobEvent result--> ";
                if (response.Delete == true) log += "Delete=" + response.Delete + " ";
                if (response.DirectPrintOk == true) log += "DirectPrintOk=" + response.DirectPrintOk + " ";
                if (response.DirectPrintPopup == true) log += "DirectPrintPopup=" + response.DirectPrintPopup + " ";
                if (!string.IsNullOrEmpty(response.JobID)) log += "JobID=" + response.JobID + " ";
                if (!string.IsNullOrEmpty(response.MoveToVirtualJobId)) log += "MoveToVirtualJobId=" + response.MoveToVirtualJobId + " ";
                if (!string.IsNullOrEmpty(response.MoveToDirectQueue)) log += "MoveToDirectQueue=" + response.MoveToDirectQueue + " ";
                if (!string.IsNullOrEmpty(response.EbxDirectPopupJobID)) log += "EbxDirectPopupJobID=" + response.EbxDirectPopupJobID + " ";
                if (response.ErrorCode != BridgeErrorCode.None) log += "ErrorCode=" + response.ErrorCode + " ";
                if (!string.IsNullOrEmpty(response.ErrorDescription)) log += "ErrorDescription=" + response.ErrorDescription + " ";
                if (response.SnmpAccounting == true) log += "SnmpAccounting=" + response.SnmpAccounting + " ";
                if (response.RemoveHidden == true) log += "RemoveHidden=" + response.RemoveHidden + " ";
                if (response.PrintEbxDirect == true) log += "PrintEbxDirect=" + response.PrintEbxDirect + " ";
                if (response.DirectRawOrIppPrint == true) log += "DirectRawOrIppPrint=" + response.DirectRawOrIppPrint + " ";
                if (response.InstantPrint == true) log += "InstantPrint=" + response.InstantPrint + " ";

                Logger.General().Info(idToLog, log);

                // mod 26.01.2019: ebx direct popup
                if (!string.IsNullOrEmpty(response.EbxDirectPopupJobID))
                {
                    // From here on the popup id replaces JobID in every branch. A non-empty
                    // EbxDirectPopupJobID also stops ReadyToPrintEbxDirect from running later.
                    response.JobID = response.EbxDirectPopupJobID;
                }

                // The file can disappear while NewJobEvent is running. In that case nothing more
                // is done, and a spooler job stays paused.
                if (!File.Exists(printJobFile))
                {
                    Logger.General().Error(idToLog, "After NewJob. Can't find spool file " + printJobFile);
                    return;
                }

                // Delete wins over every other flag in the response.
                if (response.Delete == true)
                {
                    PrintJobCancel(idToLog, spoolerJob, ippJob);
                }
                else if (!string.IsNullOrEmpty(response.MoveToDirectQueue)) // Move to direct queue
                {
                    // The file is copied under the name docName +
                    // Common.SplitterBetweenNameAndJobId + JobID, and the original job is canceled
                    // only after the copy returns.
                    PrintJobMove.CopyJobToDirectQueue(printJobFile, response.MoveToDirectQueue, docName + Common.SplitterBetweenNameAndJobId + response.JobID);
                    PrintJobCancel(idToLog, spoolerJob, ippJob);
                }
                else if (!string.IsNullOrEmpty(response.MoveToVirtualJobId))
                {
                    // Spooler files get .SPL and IPP files get .IPP. For example, id "42" from an
                    // IPP job gives "<virtual spool dir>\42.IPP".
                    var file = SpoolDir.GetVirtualSpoolDirectory() + "\\" + response.MoveToVirtualJobId + ".SPL";
                    if (ipp)
                        file = SpoolDir.GetVirtualSpoolDirectory() + "\\" + response.MoveToVirtualJobId + ".IPP";

                    // The file is moved before PrintJobCancel because, for IPP jobs, that call
                    // deletes ippJob.PrintJobFile. After the move the source path is gone, so the
                    // delete no longer removes the content.
                    FileMove(printJobFile, file, 300);
                    PrintJobCancel(idToLog, spoolerJob, ippJob);
                    Logger.General().Info(idToLog, "Job " + (ipp ? "(IPP)" : "") + " moved to " + file + ". Job canceled.");

                    // mod 20.11.18: An dieser Stelle __darf__ DirectRawOrIppPrint nicht aktiv sein. 
                    // RemoveHidden sorgt dafür, dass ein Nutzer auf den ebx Arbeitsplätzen
                    // eine Drucklist angezeigt bekommt, dieser Schritt übernimmt der Aufruf ReadyToPrintInstant.

                    if (response.RemoveHidden == true)
                    {
                        // geänderter Aufruf mod 18.12.18
                        new DataManagerConnector().RemoveHiddenAndPrintEbxDirect(response.MoveToVirtualJobId, response.PrintEbxDirect);
                    }
                }
                // 06.12.2017
                else if (type == QueueType.Direct && response.DirectPrintOk == true)
                {
                    // Sleep for 100 millisec. After that, the job status is "Printed"
                    Thread.Sleep(100);
                    // Resume applies only to direct queues. The job was paused at arrival,
                    // and resuming lets the spooler print it in place.
                    spoolerJob.Resume(); // We resume the job. As a result the job is printed
                    // Only this branch lets the spooler print the original job in place; it
                    // dereferences spoolerJob directly.
                    Logger.General().Info(idToLog, "Direct print. Job resumed.");
                }
                // för EeePc  ---> Instant print mod 04.09.18
                else if (!string.IsNullOrEmpty(response.JobID) && response.InstantPrint == true)
                {
                    // Instant print moves the file into the virtual spool directory, cancels the
                    // original, then calls ReadyToPrintInstant and NewJobDone in that order, both
                    // with the response's JobID.
                    string id = response.JobID;
                    var file = SpoolDir.GetVirtualSpoolDirectory() + "\\" + id + ".SPL";
                    if (ipp)
                        file = SpoolDir.GetVirtualSpoolDirectory() + "\\" + id + ".IPP";

                    FileMove(printJobFile, file, 300);
                    PrintJobCancel(idToLog, spoolerJob, ippJob);
                    new DataManagerConnector().ReadyToPrintInstant(id, file);
                    new DataManagerConnector().NewJobDone(id, idToLog);
                }
                // Job accepted and virtual job needed
                else if (!string.IsNullOrEmpty(response.JobID))
                {
                    // A JobID alone is not enough. If the queue type and flags match none of these
                    // cases, nothing is done and the job stays paused with no log entry.
                    if (
                      type == QueueType.EbxDirect
                      || type == QueueType.Virtual
                      || type == QueueType.IppVirtual
                      || (type == QueueType.Direct && response.DirectPrintPopup == true)
                      || response.DirectRawOrIppPrint || type == QueueType.IppDirect
                      )
                    {
                        // Also covers a Direct queue that asked for a popup, so that job is moved
                        // rather than resumed.
                        string jobID = response.JobID;
                        Logger.General().Info(idToLog, "jobID=" + jobID);
                        var file = SpoolDir.GetVirtualSpoolDirectory() + "\\" + jobID + ".SPL";
                        if (ipp)
                            file = SpoolDir.GetVirtualSpoolDirectory() + "\\" + jobID + ".IPP";

                        // Same order as the other branches: the file is moved first, then the
                        // source job is canceled, then DataManagerConnector is told.
                        FileMove(printJobFile, file, 300);
                        PrintJobCancel(idToLog, spoolerJob, ippJob);
                        // ReadyToPrintEbxDirect is called only for EbxDirect queues without a
                        // popup id; popup jobs wait as virtual files.
                        if (type == QueueType.EbxDirect && string.IsNullOrEmpty(response.EbxDirectPopupJobID))
                        {
                            Logger.General().Info(idToLog, "Job moved to " + file + ". Job canceled. Starting ReadyToPrintEbxDirect.");
                            new DataManagerConnector().ReadyToPrintEbxDirect(jobID, file);
                        }
                        else
                        {
                            Logger.General().Info(idToLog, "Job moved to " + file + ". Job canceled.  " + (!string.IsNullOrEmpty(response.EbxDirectPopupJobID) ? " EbxDirectPopup" : ""));
                        }
                        // NewJobDone reports both the new JobID and the original id once the file
                        // is in the virtual spool directory.
                        new DataManagerConnector().NewJobDone(jobID, idToLog);
                    }
                }
                else
                {
                    // With no JobID and no other action, the job is kept. A spooler job stays
                    // paused and an IPP job keeps its file.
                    if (response.SnmpAccounting)
                    {
                        Logger.General().Info(idToLog, "SnmpAccounting. Job stays paused.");
                    }
                    else
                    {
                        Logger.General().Info(idToLog, "No action. Job stays paused.");
                    }
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // On a connection failure the job is not canceled, so it stays where it is, as the
                // log message describes.
                Logger.General().Error(idToLog, "Can't submit new job (" + docName + ") to DataManager. VirtualQueueCleaner will process this job.");
                Logger.General().Error(idToLog, ex.Message);
            }
            catch (Exception ex)
            {
                Logger.General().Error(idToLog, ex);
                // Only an error message starting with this exact prefix leads to a cancel. The
                // cancel sits in its own try so that a second failure is logged instead of
                // escaping.
                if (ex.Message.StartsWith("Error@DataManager > NewJobEventResponse throws 'QueueNotFound'"))
                {
                    try
                    {
                        PrintJobCancel(idToLog, spoolerJob, ippJob);
                    }
                    catch (Exception exc)
                    {
                        Logger.General().Error(idToLog, "Can't delete the job:" + exc);
                    }
                }
            }
        }

        /// <summary>
        /// Makes up to `tries` attempts and sleeps one second after each IOException, including the
        /// last. With 300 tries a move that keeps failing takes about five minutes. Other exception
        /// types are not retried and pass straight to the caller.
        /// </summary>
        static void FileMove(string source, string target, int tries)
        {
            // Starts with a fresh IOException, so if `tries` is zero or less it is thrown without
            // any attempt to move the file.
            IOException lastIoe = new IOException();
            while (tries > 0)
            {
                tries--;
                try
                {
                    File.Move(source, target);
                    return;
                }
                catch (IOException ioe)
                {
                    Logger.General().Info(null, "Can't move file from " + source + " to " + target + ". Tries left: " + tries + " Cause: " + ioe);
                    lastIoe = ioe;
                }
                Thread.Sleep(1000);
            }
            // Throwing ends the caller's branch. In FireNewJobEventAndProcessResponse the job is
            // then not canceled, and the general catch logs the error.
            throw lastIoe;
        }

        /// <summary>
        /// Returns true as soon as the file can be opened and read. Otherwise it makes 10 attempts
        /// one second apart, including after the last, and then returns false.
        /// </summary>
        static bool CheckIfFileIsReadable(string idForLog, string file)
        {
            int tries = 10;

            while (tries > 0)
            {
                tries--;
                try
                {
                    // FileStream(path, FileMode.Open) asks for read/write access and shares read
                    // only, so the open fails while another process still holds the file in a
                    // conflicting way.
                    using (var fs = new FileStream(file, FileMode.Open))
                    {
                        if (fs.CanRead)
                            return true;
                        Logger.General().Warning(idForLog, "File " + file + " is not readable. " + tries + " + left.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.General().Warning(idForLog, "File " + file + " is not readable. Error: " + ex.Message + ". " + tries + " + left.");
                }
                Thread.Sleep(1000);
            }
            return false;
        }

        static void PrintJobCancel(string jobIdentifier, PrintSystemJobInfo spoolerJob, IppJob ippJob)
        {
            // A spooler job takes priority if both are given; if both are null, nothing happens.
            if (spoolerJob != null)
            {
                spoolerJob.Cancel();
                Logger.General().Info(jobIdentifier, "Spooler Print job canceled.");
            }
            else if (ippJob != null)
            {
                // 29.12.18: Problem the when the download fails, eg. with a DocumentSizeTooBig error
                // the IPP job remains in the IppServerHandler
                File.Delete(ippJob.PrintJobFile);
                // File.Delete does not throw when the file is already gone, such as after FileMove
                // has moved it away.
                Logger.General().Info(null, "File.Deleted->" + ippJob.PrintJobFile);
                // Removing the job means IppServerHandler no longer tracks an IPP job whose file
                // has been deleted.
                IppServerHandler.RemoveJob(ippJob);
                Logger.General().Info(jobIdentifier, "IPP Print job deleted.");
            }
        }

        /// <summary>
        /// Resumes a spooler job by id and makes up to three attempts. A missing job uses up an
        /// attempt without waiting; an exception uses one and then waits a second.
        /// </summary>
        public static void ResumeJob(int winspoolerID, string name)
        {
            Logger.General().Info(winspoolerID, "ResumeJob on queue " + name);

            using (var printer = PrinterMonitor2.GetPrintQueue(name))
            {
                if (printer != null)
                {
                    var file = SpoolDir.GetSpoolDirectory() + "\\" + Tools.GetJobFileName(winspoolerID);
                    if (!File.Exists(file))
                    {
                        Logger.General().Error(winspoolerID, "Resume Spoolfile " + file + " does not exist. Queue: " + name);
                    }
                    else
                    {
                        Logger.General().Info(winspoolerID, "Resume Spoolfile " + file + " does exist. Size: " + new FileInfo(file).Length + " bytes. Queue: " + name);
                    }

                    // The counter goes down on both a null job and an exception, so the loop
                    // always ends after at most three passes.
                    int max = 3;
                    while (max > 0)
                    {
                        try
                        {
                            using (var job = printer.GetJob(winspoolerID))
                            {
                                if (job != null)
                                {
                                    job.Resume();
                                    Logger.General().Info(winspoolerID, "ResumeJob successfully. Queue: " + name);
                                    return;
                                }
                                else
                                {
                                    Logger.General().Error(winspoolerID, "Can't find job. Queue: " + name);
                                    max--;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.General().Error(winspoolerID, "Can't resume job. Tries left: " + max + " Queue: " + name + " Exception: " + ex);
                            max--;
                            Thread.Sleep(1000);
                        }
                    }

                    // Reached only when no attempt succeeded; the method returns normally either
                    // way, so callers cannot tell whether the resume worked.
                    Logger.General().Error(winspoolerID, "Can't resume job after 3 tries. Queue: " + name);
                }
                else
                    Logger.General().Error(winspoolerID, "Can't get LocalPrintServer. Queue: " + name);
            }
        }

        /// <summary>
        /// Cancels a spooler job by id, with one attempt. Failures are logged and not rethrown.
        /// </summary>
        public static void CancelDirectJob(int winspoolerID, string name)
        {
            using (var printer = PrinterMonitor2.GetPrintQueue(name))
            {
                if (printer != null)
                {
                    try
                    {
                        using (var job = printer.GetJob(winspoolerID))
                        {
                            if (job != null)
                                job.Cancel();
                            else
                                Logger.General().Error(winspoolerID, "Can't find job.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception text is passed as format arguments to the logger rather
                        // than joined into the message.
                        Logger.General().Error(winspoolerID, "Job found in db but not in spool directory {0} : {1}", ex.Message, ex);
                    }
                }
                else
                    Logger.General().Error(winspoolerID, "Can't get LocalPrintServer.");
            }
        }

        /// <summary>
        /// Moves a paused spooler job's file into the virtual spool directory as &lt;jobID&gt;.SPL
        /// and then cancels the job. This method has no try, so an exception from GetJob or
        /// FileMove reaches the caller and the job is not canceled.
        /// </summary>
        public static void MoveDirectJobToVirualQueue(int winspoolerID, string name, string jobID)
        {
            using (var printer = PrinterMonitor2.GetPrintQueue(name))
            {
                if (printer != null)
                {
                    using (var job = printer.GetJob(winspoolerID))
                    {
                        if (job != null)
                        {
                            var file = SpoolDir.GetSpoolDirectory() + "\\" + Tools.GetJobFileName(job.JobIdentifier);
                            if (!File.Exists(file))
                            {
                                Logger.General().Error(winspoolerID, "Can't find spool file " + file);
                                return;
                            }

                            var infoJob = new FileInfo(file);
                            if (infoJob.Length == 0)
                            {
                                Logger.General().Error(winspoolerID, "File size of spool file = 0. Job will be canceled.");
                                // An empty spool file is canceled without being moved, as in
                                // ProcessNewJob.
                                job.Cancel();
                                return;
                            }
                            var targetFile = SpoolDir.GetVirtualSpoolDirectory() + "\\" + jobID + ".SPL";

                            // Moving before canceling keeps the file contents in the virtual spool
                            // directory before the spooler job is canceled.
                            FileMove(file, targetFile, 300);
                            job.Cancel();
                        }
                        else
                            Logger.General().Error(winspoolerID, "Can't find job.");
                    }
                }
                else
                    Logger.General().Error(winspoolerID, "Can't get PrintQueue");
            }
        }
    }
}
