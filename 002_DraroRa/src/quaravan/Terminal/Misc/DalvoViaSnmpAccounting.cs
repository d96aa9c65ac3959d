/*
 * Runs one background worker per direct print queue that has SNMP accounting switched on. Each
 * worker watches the printing device over SNMP and books the pages it produced against a user.
 * StartForAllQueues starts one thread per qualifying queue, and each thread builds an instance and
 * calls StartSnmpAccounting. That method resolves the device IP and brand, then loops while the
 * terminal session's ActiveSnmpAccounting flag holds. A pass with a waiting job releases it, waits
 * for the device to go busy and then ready again, diffs the counters and records a cost; a pass
 * without a job treats counter changes as a copy by the session user. The static
 * snmpAccountingRunning list, guarded by synclock, marks queues that already have a worker, and
 * each way out of StartSnmpAccounting after the entry is added removes it again.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.DB;
using quaravan.Core.App;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using System.Threading;
using quaravan.Core.PrinterManager;
using quaravan.Terminal.Communication;
using quaravan.ToolBox.Cloud;
using quaravan.Core.DB.Terminal;
using quaravan.Core.DB.TerminalSession;
using quaravan.Core.DB.SnmpTable;
using quaravan.Core.DB.PriceTable;


namespace quaravan.Terminal.Misc
{
    /// <summary>
    /// An instance is bound to one queue through its constructor, while the static list and lock
    /// are shared by all worker threads in the process.
    /// </summary>
    sealed class DalvoViaSnmpAccounting
    {
        /// <summary>
        /// Holds the OIDs of queues whose worker is running; in this class it is read and changed
        /// only inside synclock, through the three helpers below.
        /// </summary>
        static List<OID> snmpAccountingRunning = new List<OID>();
        /// <summary>
        /// The queue this instance accounts for; it is set once and used for every database lookup,
        /// log line and notification of this worker.
        /// </summary>
        IQueue queue;
        /// <summary>
        /// Pushes "update", "final" and "logout" notifications with counter values for the queue;
        /// the same instance is used on every path, including the outer catch.
        /// </summary>
        DalvoviaServiceImpl service = DalvoviaServiceImpl.GetInstance();

        /// <summary>
        /// Only stores the queue; nothing runs until StartSnmpAccounting is called, and that call
        /// blocks the calling thread for the whole session.
        /// </summary>
        public DalvoViaSnmpAccounting(IQueue queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Starts workers for queues of type Direct; the running mark is added by the worker thread
        /// itself, not here, so this only skips queues whose worker has already registered.
        /// </summary>
        public static void StartForAllQueues()
        {
            //start snmp accounting for all queues
            foreach (IQueue aqueue in DataBase.QueueFactory.GetAllForType(QueueType.Direct))
            {
                // A queue qualifies only when it has a direct part, that part has IsSnmpAccounted
                // set, and no worker is registered for its OID.
                if (aqueue.DirectOrNull != null && aqueue.DirectOrNull.IsSnmpAccounted && !IsSnmpAccountingRunning(aqueue.Oid))
                {
                    // The queue travels as the thread's start object and is cast back in
                    // StartSnmpAccountingThread; each qualifying queue gets its own thread.
                    new Thread(new ParameterizedThreadStart(StartSnmpAccountingThread)) { Name = SmallBusiness.GetNameForThread("StartForAllQueues") }.Start(aqueue);
                }
            }
        }

        /// <summary>
        /// Thread entry point: it casts the object back to IQueue and runs the blocking accounting
        /// loop, so an invalid cast or any exception that escapes is logged here instead of ending
        /// the process.
        /// </summary>
        public static void StartSnmpAccountingThread(object queue)
        {
            try
            {
                new DalvoViaSnmpAccounting((IQueue)queue).StartSnmpAccounting();
            }
            catch (Exception e)
            {
                Logger.General().Error(e);
            }
        }

        /// <summary>
        /// A lock shared by the three helpers; Add and Remove call IsSnmpAccountingRunning while
        /// already holding it, which works because a C# lock is reentrant for the thread that holds
        /// it.
        /// </summary>
        private static readonly object synclock = new object();

        /// <summary>
        /// Membership is tested with the list's Contains, so it depends on OID equality; the answer
        /// is only a snapshot once the lock is released.
        /// </summary>
        public static bool IsSnmpAccountingRunning(OID queueOid)
        {
            lock (synclock)
            {
                if (snmpAccountingRunning.Contains(queueOid))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Adds the OID only if it is absent, so the list holds each queue at most once; Remove can
        /// then drop the single entry with one List.Remove call.
        /// </summary>
        private static void AddSnmpAccountingRunning(OID queueOid)
        {
            lock (synclock)
            {
                if (!IsSnmpAccountingRunning(queueOid))
                {
                    snmpAccountingRunning.Add(queueOid);
                }
            }
        }
        /// <summary>
        /// Removing a queue that is not registered does nothing, so the several exit paths may call
        /// this without checking first.
        /// </summary>
        private static void RemoveSnmpAccountingRunning(OID queueOid)
        {
            lock (synclock)
            {
                if (IsSnmpAccountingRunning(queueOid))
                {
                    snmpAccountingRunning.Remove(queueOid);
                }
            }
        }

        /// <summary>
        /// Blocking main loop for one queue: resolve the IP, detect the brand, find the DalvoVia
        /// and session for the queue, then repeat job or copy passes until the session flag is
        /// cleared, and finally wait for the device to go idle. Any exception ends the worker
        /// through the outer catch.
        /// </summary>
        public void StartSnmpAccounting()
        {
            try
            {

                // A queue without a direct part has no IP or SNMP settings; it is rejected before
                // registration, so nothing has to be removed on this return.
                if (queue.DirectOrNull == null)
                {
                    Logger.General().Error(queue.Name, "Attempt to start snmp accounting on non-direct queue");
                    return;
                }

                // The stored address may be empty; in that case it is filled in from the print
                // manager below.
                string queueip = queue.DirectOrNull.IpAddress;
                // Registration comes before any step that can fail; the outer catch and each later
                // exit remove the entry again.
                AddSnmpAccountingRunning(queue.Oid);
                Logger.General().Info(queue.Name, "SnmpAccounting started. IP=" + queueip);
                // The monitor record supplies the print manager's address and port; a missing
                // monitor makes the next line throw, and the outer catch ends the worker.
                IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
                PrinterManagerConnector pmc = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);

                // With no stored IP, the print manager is asked for it. A SocketException or an
                // empty answer counts against the retries, with 20 tries at one-second intervals,
                // so about 20 seconds at most.
                if (string.IsNullOrEmpty(queueip))
                {
                    //read ip from printmanager:
                    int retries = 20;
                    // Ends as soon as an IP arrives or retries reaches 0; only SocketException is
                    // retried, and any other exception from the call or from the indexing leaves
                    // through the outer catch.
                    while (string.IsNullOrEmpty(queueip) && retries > 0)
                    {
                        try
                        {
                            // The request holds just this queue, so the answer is expected at
                            // index 0.
                            queueip = pmc.GetIpsForQueues(new List<IQueue> { queue })[0];
                            if (string.IsNullOrEmpty(queueip))
                            {
                                retries--;
                                Thread.Sleep(1000);
                            }
                        }
                        catch (SocketException e)
                        {
                            Logger.General().Warning(queue.Name, "Can't read IP address. (" + e.Message + "). Retries left: " + retries);
                            retries--;
                            Thread.Sleep(1000);
                        }
                    }
                }

                // Still no IP after the retries: the worker writes an event, unregisters and ends
                // without any session notification.
                if (string.IsNullOrEmpty(queueip))
                {
                    Logger.General().Error(queue.Name, "Can't read IP address. Will stop SNMP accounting.");
                    EventLogger.Error("event.snmp_accounting.no_ip_address", queue.Name);
                    RemoveSnmpAccountingRunning(queue.Oid);
                    Logger.General().Info(queue.Name, "SnmpAccounting stopped");
                    return;
                }

                // A brand read from the device wins over the stored one and is written back to the
                // queue. The stored brand is only a fallback when the device answers Unknown.
                Snmp snmp = new Snmp(queueip);
                SnmpDeviceBrand deviceType = snmp.GetDeviceBrand();
                if (deviceType == SnmpDeviceBrand.Unknown)
                {
                    deviceType = queue.DirectOrNull.SnmpDeviceType;
                    Logger.General().Warning(queue.Name, "Can't read SnmpDeviceType. Reading from DB: " + deviceType.ToString());
                }
                else
                {
                    queue.DirectOrNull.SnmpDeviceType = deviceType;
                }
                Logger.General().Info(queue.Name, "SnmpDeviceBrand=" + deviceType.ToString());

                // Declared outside the loop because the loop condition at the job lookup assigns
                // it anew on every pass.
                IJob job = null;

                // Without a DalvoVia whose target is this queue there is no session to follow, so
                // the worker only unregisters (see the final else branch).
                IDalvoVia dalvoVia = DataBase.DalvoViaFactory.FindOneByTargetqueue(queue.Oid);
                if (dalvoVia != null)
                {
                    // This first lookup only feeds the first check of the loop condition; the body
                    // refreshes the session at the start of each pass.
                    ITerminalSession session = DataBase.TerminalSessionFactory.FindSession(dalvoVia);

                    bool countersBeforeRead = false;
                    // Baseline for copy accounting when no job is waiting. `countersBeforeRead` is set only
                    // by this first read, and the copy path later relies on it.
                    SnmpCounter countersBefore = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out countersBeforeRead);

                    // The flag is checked only between passes, so a pass that is waiting on the
                    // device finishes its job or copy handling before the worker stops.
                    while (session.ActiveSnmpAccounting)
                    {
                        // The session read here decides whether the next pass runs, and the copy
                        // path reads its UserId from this same object.
                        session = DataBase.TerminalSessionFactory.FindSession(dalvoVia);
                        //Job evtl. schon im DB vorhanden. Job vom User suchen.
                        if ((job = DataBase.JobFactory.FindOneForSnmpAccounting(queue.Oid)) != null)
                        {
                            // count throttles logging: logCountdown starts at count and drops by
                            // one per 500 ms poll, and a log line is written when it reaches 0.
                            // With count 20 that is about every 10 seconds; with count 0 or less
                            // it logs on every poll.
                            int count = Config.SnmpLogCount;
                            IUser user = DataBase.UserFactory.FindByOID(job.UserOid);
                            // A job whose user no longer exists cannot be charged, so it is
                            // cancelled at the print manager and deleted, and the next pass starts
                            // straight away.
                            if (user == null)
                            {
                                Logger.General().Error(queue.Name, "Can't find user for job '" + job.DocumentName + "' " + job.JobId + ". Will delete job now.");
                                EventLogger.Error("event.snmp_accounting", queue.Name + " ("+ queueip +") Can't find user for job '" + job.DocumentName + "' " + job.JobId + ". Will delete job now.");
                                pmc.CancelDirectJob(job, queue);
                                DataBase.JobFactory.Delete(job);
                                continue;
                            }
                            string jobDebug = " User: '" + user.Name + "' Docname: '" + job.DocumentName + "'";
                            string eventText = "User: '" + user.Name + "' Docname: '" + job.DocumentName + "' Queue: '" + queue.Name + "' (" + queueip + ")";

                            // The job is marked Started while the device is polled. A move to another
                            // queue resets this to None.
                            job.SnmpAccountingStatus = SnmpAccountingStatus.Started;
                            // Start time for the before-start timeout; it is reused and reset for
                            // each later waiting phase of this job.
                            DateTime deviceNotReadyStart = DateTime.Now;
                            int logCountdown = count;
                            // Set when the job vanished from the database or was moved or deleted
                            // by the timeout handling; it makes the rest of this pass skip
                            // accounting.
                            bool deleteJob = false;
                            // The second argument is true on the first poll and again right after
                            // each countdown reset, because logCountdown equals count exactly
                            // then.
                            while (!snmp.IsDeviceReady(deviceType, logCountdown == count, true))
                            {
                                // Each poll re-reads the job, so a job deleted elsewhere stops the
                                // wait within about 500 ms and is never charged.
                                if (DataBase.JobFactory.FindByOID(job.Oid) == null) //job has been deleted -> stop accounting
                                {
                                    deleteJob = true;
                                    break;
                                }
                                Thread.Sleep(500);
                                logCountdown--;
                                if (logCountdown <= 0)
                                {
                                    logCountdown = count;
                                    Logger.General().Info(queue.Name, "Before job start. Waiting for device is ready." + jobDebug);
                                }
                                // The timeout is measured from deviceNotReadyStart, so with a
                                // timeout of 60000 the branch runs on the first poll that finishes
                                // at least 60 s after the wait began.
                                if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyBeforeJobStartTimeout) <= DateTime.Now)
                                {
                                    IQueue newQueue = null;
                                    // A true result means delete the job; false means move it,
                                    // with the target returned through newQueue, which the else
                                    // branch relies on being set.
                                    if (new JobErrorHandler().HandleErrorDirectPrint(queue, user, job, JobErrorReason.SnmpError, string.Format(Text.GetText("notification.snmp.before_start"), queueip), out newQueue))
                                    {
                                        Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will be deleted." + jobDebug);
                                        EventLogger.Error("event.snmp_accounting.before_job_start", eventText);
                                        pmc.CancelDirectJob(job, queue);
                                        DataBase.JobFactory.Delete(job);
                                    }
                                    else
                                    {
                                        Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will be moved to queue " + newQueue.Name + jobDebug);
                                        // The job leaves this queue, so its status drops back from
                                        // Started and its print object is removed before the move.
                                        job.SnmpAccountingStatus = SnmpAccountingStatus.None;
                                        job.RemovePrintObject();
                                        pmc.MoveDirectJobToVirualQueue(job, newQueue);
                                    }

                                    //move all jobs for this queue
                                    List<IJob> jobs = DataBase.JobFactory.GetAllForSnmpAccounting(queue.Oid);
                                    foreach (IJob j in jobs)
                                    {
                                        if (j.JobId != job.JobId)
                                        {
                                            // With a timeout of 60000, a job created 90 s ago is
                                            // deleted or moved now, while one created 30 s ago
                                            // stays queued for a later pass.
                                            if (j.Created.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyBeforeJobStartTimeout) <= DateTime.Now)
                                            {
                                                newQueue = null;
                                                if (new JobErrorHandler().HandleErrorDirectPrint(queue, user, j, JobErrorReason.SnmpError, string.Format(Text.GetText("notification.snmp.before_start"), queueip), out newQueue))
                                                {
                                                    Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will also be deleted." + jobDebug);
                                                    EventLogger.Error("event.snmp_accounting.before_job_start", eventText);
                                                    pmc.CancelDirectJob(j, queue);
                                                    DataBase.JobFactory.Delete(j);
                                                }
                                                else
                                                {
                                                    Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will also be moved to queue " + newQueue.Name + jobDebug);
                                                    j.SnmpAccountingStatus = SnmpAccountingStatus.None;
                                                    j.RemovePrintObject();
                                                    pmc.MoveDirectJobToVirualQueue(j, newQueue);
                                                }
                                            }
                                        }
                                    }
                                    // The current job was deleted or moved above, so no accounting
                                    // follows; deleteJob skips the rest and the loop goes on to
                                    // the next pass.
                                    deleteJob = true;
                                    break;
                                }
                            }

                            // Reached only when the device became ready and the job still exists
                            // in the database.
                            if (!deleteJob)
                            {
                                deleteJob = false;
                                // The checker decides whether the job may print here, must be
                                // deleted, or must go to another queue; only the last case returns
                                // a target queue.
                                JobCheckerResult jobCheckerResult = new JobChecker().CheckDirektJobAndHandleError(user, queue, job);
                                if (jobCheckerResult.Delete)
                                {
                                    pmc.CancelDirectJob(job, queue);
                                    DataBase.JobFactory.Delete(job);
                                    continue;
                                }
                                // A move stops accounting on this queue: the status is reset to
                                // None and the job is handed to the target queue instead of being
                                // released here.
                                if (jobCheckerResult.MoveToQueue != null)
                                {
                                    job.SnmpAccountingStatus = SnmpAccountingStatus.None;
                                    Logger.General().Error(queue.Name, "jobCheckerResult.MoveToQueue -> Job will be moved to " + jobCheckerResult.MoveToQueue.Name + jobDebug);
                                    job.RemovePrintObject();
                                    pmc.MoveDirectJobToVirualQueue(job, jobCheckerResult.MoveToQueue);
                                    continue;
                                }

                                // The job is released only now, after the device is ready and the
                                // checks have passed: raw or IPP jobs through the static connector
                                // call, others by resuming the spooler job by its id and the queue
                                // name.
                                if (job.DirectRawPrint)
                                {
                                    PrinterManagerConnector.ReleaseJobDirectRawOrIppPrint(job);
                                }
                                else
                                {
                                    pmc.ResumeDirectJob(job.WinspoolerId, queue.Name);
                                }

                                // Becomes true only when the final counters are read; if it stays
                                // false, the cost falls back to the job's own data further down.
                                bool countServiceMessageSend = false;

                                // The record starts from the job's data; the counter-based
                                // branches below replace its cost, copies and print entries.
                                RecordData accountingData = new Accounting(user).CreateDirectPrintDataFromDBJob(job, queue);
                                if (accountingData.DocumentName.Contains(Common.SplitterBetweenNameAndJobId))
                                {
                                    // Keeps only the text before the first occurrence of the
                                    // splitter, dropping the appended part and anything after it.
                                    accountingData.DocumentName = accountingData.DocumentName.Split(new string[] { Common.SplitterBetweenNameAndJobId }, StringSplitOptions.None)[0];
                                }

                                bool countersRead = false;
                                SnmpCounter countersAfter;
                                // TALLEZO reads counters by SNMP table ID and other products by
                                // device brand. The same choice is repeated at every later read so
                                // that the before and after values compare like with like.
                                if (Application.CSProduct == CSProduct.TALLEZO)
                                {
                                    // Despite its name, countersAfter is the baseline taken right
                                    // after the release; every later difference for this job is
                                    // measured against it.
                                    countersAfter = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out countersRead);
                                }
                                else
                                {
                                    countersAfter = snmp.GetCounters(deviceType, out countersRead);
                                }
                                // This choice picks how the start of printing is detected: either
                                // by waiting for the device to report not ready, or by waiting for
                                // the counters to rise above the baseline.
                                bool counterForPriceCalculationWaitNotReady = Config.SnmpWaitForDeviceNotReadyBeforeJobStart;
                                // If the baseline read failed, no waiting or counter difference
                                // happens at all, and the job is charged from its own page data.
                                if (countersRead)
                                {
                                    deviceNotReadyStart = DateTime.Now;
                                    logCountdown = count;
                                    while (true)
                                    {
                                        // The job vanished while the device ran; the pass ends at
                                        // the deleteJob check below without recording anything.
                                        if (DataBase.JobFactory.FindByOID(job.Oid) == null) //job has been deleted -> stop accounting
                                        {
                                            deleteJob = true;
                                            break;
                                        }
                                        logCountdown--;
                                        if (logCountdown <= 0)
                                        {
                                            logCountdown = count;
                                            if (counterForPriceCalculationWaitNotReady)
                                            {
                                                Logger.General().Info(queue.Name, "Waiting for Device is not ready." + jobDebug);
                                            }
                                            else
                                            {
                                                Logger.General().Info(queue.Name, "Waiting for SNMP counters have changed." + jobDebug);
                                            }
                                        }
                                        // In not-ready mode the wait ends at the first not-ready
                                        // answer or at the timeout; both cases go on to the
                                        // after-start phase, because the timeout branch logs and
                                        // continues.
                                        if (counterForPriceCalculationWaitNotReady)
                                        {
                                            if (!snmp.IsDeviceReady(deviceType, logCountdown == count, false))
                                            {
                                                Logger.General().Info(queue.Name, "Device not ready. Printing started." + jobDebug);
                                                break;
                                            }
                                            Thread.Sleep(500);
                                            if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForDeviceNotReadyBeforeJobStartTimeout) <= DateTime.Now)
                                            {
                                                Logger.General().Error(queue.Name, "Counters have not changed. Timeout reached. Will continue anyway." + jobDebug);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // The TALLEZO check compares TOTAL against the
                                            // baseline; a failed read or an unchanged total simply
                                            // polls again after the sleep.
                                            if (Application.CSProduct == CSProduct.TALLEZO)
                                            {
                                                SnmpCounter counters = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out countersRead);
                                                if (countersRead && counters.TOTAL > countersAfter.TOTAL)
                                                {
                                                    var changedCounters = snmp.GetChangedCounters(countersAfter, counters);
                                                    Logger.Test().Info("ACCOUNTING . SNMP counters have changed. \n" + string.Join("; \n", changedCounters.Select(x => x.Key + " = " + x.Value.ToString()).ToArray()));
                                                    // change Instant-Feedback bei COPYA3 von A3 auf A4
                                                    // sonst wird in der Mobile App ein A3 spezifisches feedback angezeigt obwohl als A4 zu Kopieren ausgewählt wurde.
                                                    if (counters.COPY_A3 > countersAfter.COPY_A3)
                                                    {
                                                        // Example: COPY_A3 goes from 10 to 13, so A3Copys is
                                                        // 3 and COPY_A4 in the notified counters drops by 6.
                                                        // Because of the else-if, only the mono pair is
                                                        // adjusted when both the mono and the colour A3
                                                        // counters rose.
                                                        int A3Copys = counters.COPY_A3 - countersAfter.COPY_A3;
                                                        counters.COPY_A4 -= (A3Copys * 2);
                                                    }
                                                    else if (counters.COPY_A3_COLOR > countersAfter.COPY_A3_COLOR)
                                                    {
                                                        int A3Copys = counters.COPY_A3_COLOR - countersAfter.COPY_A3_COLOR;
                                                        counters.COPY_A4_COLOR -= (A3Copys * 2);
                                                    }
                                                    // The "update" notification carries the adjusted
                                                    // reading; it does not change the final difference,
                                                    // which is computed from a fresh read later.
                                                    service.sendSessionNotification(queue, "update", counters);

                                                    // Moves the copy path's baseline to this reading, so
                                                    // later copy passes in the session measure from here
                                                    // instead of from the first read.
                                                    countersBefore = counters;
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                // For other products a rise in either BW or COLOR
                                                // counts as started; a failed read just polls again.
                                                SnmpCounter counters = snmp.GetCounters(deviceType, out countersRead);
                                                if (countersRead)
                                                {
                                                    if (counters.BW > countersAfter.BW || counters.COLOR > countersAfter.COLOR)
                                                    {
                                                        Logger.General().Info(queue.Name, "SNMP counters have changed." + jobDebug);
                                                        break;
                                                    }
                                                }
                                            }
                                            // Separate timeout for the counter mode; when it
                                            // passes, the job still goes on to the after-start
                                            // phase and the final read.
                                            Thread.Sleep(500);
                                            if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForCountersChangeAfterJobStartTimeout) <= DateTime.Now)
                                            {
                                                Logger.General().Error(queue.Name, "Counters have not changed. Timeout reached. Will continue anyway." + jobDebug);
                                                break;
                                            }
                                        }
                                    }

                                    // The job was deleted during the wait; no record is written
                                    // and the next pass begins.
                                    if (deleteJob)
                                    {
                                        continue;
                                    }

                                    deleteJob = false;

                                    // After-start phase: it waits until the device is ready again,
                                    // taken as the end of printing, before the final counters are
                                    // read.
                                    deviceNotReadyStart = DateTime.Now;
                                    logCountdown = count;
                                    bool deviceIsReady = false;
                                    // The timeout clock is set once before this do loop and not
                                    // reset inside it, so after it has run out, a repeat of the
                                    // inner wait gives up on its first not-ready poll.
                                    do
                                    {
                                        bool wasTimeOut = false;
                                        while (!snmp.IsDeviceReady(deviceType, logCountdown == count, true))
                                        {
                                            if (DataBase.JobFactory.FindByOID(job.Oid) == null) //job has been deleted -> stop accounting
                                            {
                                                deleteJob = true;
                                                break;
                                            }
                                            Thread.Sleep(500);
                                            logCountdown--;
                                            if (logCountdown <= 0)
                                            {
                                                logCountdown = count;
                                                Logger.General().Info(queue.Name, "After job start. Waiting for device is ready." + jobDebug);
                                            }
                                            if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyAfterJobStartTimeout) <= DateTime.Now)
                                            {
                                                Logger.General().Error(queue.Name, "Waiting for device is ready. Timeout reached. Will continue anyway." + jobDebug);
                                                wasTimeOut = true;
                                                break;
                                            }
                                        }
                                        // Checked after the inner wait whichever way it ended, so
                                        // a job deleted during a timeout is still caught.
                                        if (DataBase.JobFactory.FindByOID(job.Oid) == null) //job has been deleted -> stop accounting
                                        {
                                            deleteJob = true;
                                            break;
                                        }
                                        // With a wait of 3000, a ready device is checked again
                                        // after 3 s, and the loop repeats if it is busy again, for
                                        // example with further pages. A wait of 0 or less, or an
                                        // earlier timeout, accepts the ready state at once.
                                        int deviceIsReadyWait = Config.SnmpWaitDoubleCheckDeviceIsReadyAfterJobStartWait;
                                        if (deviceIsReadyWait > 0 && !wasTimeOut)
                                        {
                                            Thread.Sleep(deviceIsReadyWait);
                                            if (snmp.IsDeviceReady(deviceType, true, true))
                                            {
                                                deviceIsReady = true;
                                            }
                                        }
                                        else
                                        {
                                            deviceIsReady = true;
                                        }
                                    } while (!deviceIsReady);

                                    if (deleteJob)
                                    {
                                        continue;
                                    }

                                    deleteJob = false;
                                    // The final read uses the same product-based choice as the
                                    // baseline, so each counter is subtracted from its matching
                                    // value.
                                    bool finalCountersRead = false;
                                    if (Application.CSProduct == CSProduct.TALLEZO)
                                    {
                                        SnmpCounter finalCounters = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out finalCountersRead);
                                        if (finalCountersRead)
                                        {
                                            countServiceMessageSend = true;
                                            CounterResult counters = new CounterResult();
                                            // Each field is final minus baseline, for example
                                            // PRINT_A4 1000 before and 1012 after gives 12; a
                                            // counter that moved backwards gives a negative value.
                                            counters.PRINT_A4 = finalCounters.PRINT_A4 - countersAfter.PRINT_A4;
                                            counters.PRINT_A4_COLOR = finalCounters.PRINT_A4_COLOR - countersAfter.PRINT_A4_COLOR;
                                            counters.PRINT_A3 = finalCounters.PRINT_A3 - countersAfter.PRINT_A3;
                                            counters.PRINT_A3_COLOR = finalCounters.PRINT_A3_COLOR - countersAfter.PRINT_A3_COLOR;
                                            counters.COPY_A4 = finalCounters.COPY_A4 - countersAfter.COPY_A4;
                                            counters.COPY_A4_COLOR = finalCounters.COPY_A4_COLOR - countersAfter.COPY_A4_COLOR;
                                            counters.COPY_A3 = finalCounters.COPY_A3 - countersAfter.COPY_A3;
                                            counters.COPY_A3_COLOR = finalCounters.COPY_A3_COLOR - countersAfter.COPY_A3_COLOR;
                                            counters.RECEIVEFAX = finalCounters.RECEIVEFAX - countersAfter.RECEIVEFAX;
                                            counters.SCAN4NET = finalCounters.SCAN4NET - countersAfter.SCAN4NET;
                                            counters.SCAN4MAIL = finalCounters.SCAN4MAIL - countersAfter.SCAN4MAIL;
                                            counters.SENDFAX = finalCounters.SENDFAX - countersAfter.SENDFAX;

                                            ISnmpTable snmpTable = DataBase.SnmpTableFactory.FindByOID(queue.DirectOrNull.SnmpTableID);
                                            // Applies only when the queue's SNMP table name
                                            // contains "mx6070" in any case, and only the first
                                            // matching branch is applied. Example: PRINT_A3 3 and
                                            // PRINT_A4 10 give PRINT_A4 4, while PRINT_A4 4 would
                                            // give -2.
                                            if (snmpTable != null && snmpTable.Name.ToLowerInvariant().Contains("mx6070"))
                                            {
                                                if (counters.PRINT_A3 > 0 && counters.PRINT_A4 > 0)
                                                {
                                                    counters.PRINT_A4 -= (counters.PRINT_A3 * 2);
                                                }
                                                else if (counters.PRINT_A3 > 0 && counters.COPY_A4 > 0)
                                                {
                                                    counters.COPY_A4 -= (counters.PRINT_A3 * 2);
                                                }
                                                else if (counters.PRINT_A3_COLOR > 0 && counters.PRINT_A4_COLOR > 0)
                                                {
                                                    counters.PRINT_A4_COLOR -= (counters.PRINT_A3_COLOR * 2);
                                                }
                                                else if (counters.PRINT_A3_COLOR > 0 && counters.COPY_A4_COLOR > 0)
                                                {
                                                    counters.COPY_A4_COLOR -= (counters.PRINT_A3_COLOR * 2);
                                                }
                                            }

                                            // A missing price table makes
                                            // GetPriceForSnmpAccounting log and return 0, so the
                                            // job is recorded at no cost.
                                            IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                                            accountingData.Cost = GetPriceForSnmpAccounting(priceTable, counters);
                                            // The print entries hold the measured totals, so
                                            // copies is fixed at 1 and the job's own entries are
                                            // cleared first.
                                            accountingData.Copies = 1;
                                            accountingData.Prints.Clear();
                                            int bw = counters.getBWPages();
                                            int color = counters.getColorPages();
                                            if (queue.DirectOrNull.BwPrinter)
                                            {
                                                color = 0;
                                            }
                                            // Entries are added only for positive counts, so a job
                                            // whose counters did not change is recorded with no
                                            // print entries.
                                            if (bw > 0)
                                            {
                                                RecordData.Print p = new RecordData.Print();
                                                p.Color = false;
                                                p.Pages = bw;
                                                p.Duplex = job.Duplex;
                                                p.Format = job.Format;
                                                accountingData.Prints.Add(p);
                                            }
                                            if (color > 0)
                                            {
                                                RecordData.Print p = new RecordData.Print();
                                                p.Color = true;
                                                p.Pages = color;
                                                p.Duplex = job.Duplex;
                                                p.Format = job.Format;
                                                accountingData.Prints.Add(p);
                                            }

                                            Logger.General().Info(queue.Name, "SNMP changes bw=" + bw + " color=" + color + " --> cost=" + accountingData.Cost + (queue.DirectOrNull.BwPrinter?" (BwPrinter)":string.Empty) + jobDebug);
                                        }
                                    }
                                    else
                                    {
                                        SnmpCounter finalCounters = snmp.GetCounters(deviceType, out finalCountersRead);
                                        if (finalCountersRead)
                                        {
                                            countServiceMessageSend = true;
                                            // Example: BW 5000 to 5010 and COLOR 200 to 200 give
                                            // bw 10 and color 0.
                                            int bw = finalCounters.BW - countersAfter.BW;
                                            int color = finalCounters.COLOR - countersAfter.COLOR;
                                            // With brand Unknown, the whole change is taken from the
                                            // BW counter. For a colour job it is booked as colour
                                            // instead.
                                            if (deviceType == SnmpDeviceBrand.Unknown && job.Color)
                                            {
                                                color = bw;
                                                bw = 0;
                                            }
                                            // On a BW-only printer the colour pages are zeroed
                                            // before pricing, so the price covers only the bw
                                            // pages.
                                            if (queue.DirectOrNull.BwPrinter)
                                            {
                                                color = 0;
                                            }
                                            // Pricing here goes through PriceCalculator using the
                                            // job's duplex and format. The TALLEZO path uses the
                                            // price table per counter instead.
                                            accountingData.Cost = new PriceCalculator().GetDirectPrintPriceForSnmpAccounting(queue, bw, color, job.Duplex, job.Format);
                                            accountingData.Copies = 1;
                                            accountingData.Prints.Clear();
                                            if (bw > 0)
                                            {
                                                RecordData.Print p = new RecordData.Print();
                                                p.Color = false;
                                                p.Pages = bw;
                                                p.Duplex = job.Duplex;
                                                p.Format = job.Format;
                                                accountingData.Prints.Add(p);
                                            }
                                            if (color > 0)
                                            {
                                                RecordData.Print p = new RecordData.Print();
                                                p.Color = true;
                                                p.Pages = color;
                                                p.Duplex = job.Duplex;
                                                p.Format = job.Format;
                                                accountingData.Prints.Add(p);
                                            }

                                            Logger.General().Info(queue.Name, "SNMP changes bw=" + bw + " color=" + color + " --> cost=" + accountingData.Cost + (queue.DirectOrNull.BwPrinter ? " (BwPrinter)" : string.Empty) + jobDebug);
                                        }
                                    }
                                }

                                // Used when the baseline or the final read failed; the cost then
                                // comes from the job's pages and settings through PriceCalculator,
                                // picked by product.
                                if (!countServiceMessageSend)
                                {
                                    Logger.General().Error(queue.Name, "Can't read SNMP counters. Will do accounting without them." + jobDebug);
                                    if (Application.CSProduct == CSProduct.TALLEZO)
                                    {
                                        IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                                        accountingData.Cost = new PriceCalculator().GetPrintPriceTallezo(priceTable, job);
                                    }
                                    else
                                    {
                                        accountingData.Cost = new PriceCalculator().GetDirectPrintPrice(queue, job);
                                    }
                                    RecordData.Print p = new RecordData.Print();
                                    p.Color = job.Color;
                                    p.Pages = job.Pages * (job.Copies > 0 ? job.Copies : 1);
                                    p.Duplex = job.Duplex;
                                    p.Format = job.Format;
                                }

                                // Project and subproject come from the job in every branch.
                                accountingData.Project = job.ProjectName;
                                accountingData.Subproject = job.SubprojectName;

                                // The record is written before the job is deleted; if recording
                                // throws, the delete is not reached and the exception ends the
                                // worker through the outer catch.
                                new Accounting(user).RecordPrintDirect(accountingData, true);
                                DataBase.JobFactory.Delete(job);
                            }
                        }
                        else
                        {
                            // No job is waiting, so this pass looks for copies made at the device;
                            // the 3 s pause keeps the no-job pass from polling the database
                            // without a break.
                            Logger.General().Info(dalvoVia.TerminalIp, "Snmp Accounting active on terminal. No jobs for snmpAccounting received. Checking counters for Copy.");
                            Thread.Sleep(3000);
                            //Es gibt keinen job von denen wir wissen also ist es evtl. ein Copy vom Bediener.
                            int count = Config.SnmpLogCount;
                            // Copies are booked to the session's user, looked up by the database
                            // id kept in the session.
                            IUser user = DataBase.UserFactory.FindByOID(session.UserId);   //session.UserId ist die DB-ID vom User
                            // Without a user the pass ends early, and the next pass runs after the
                            // 3 s pause above.
                            if (user == null)
                            {
                                Logger.General().Error(queue.Name, "Can't find user for session");
                                continue;
                            }
                            string jobDebug = " User: '" + user.Name;
                            DateTime deviceNotReadyStart = DateTime.Now;
                            int logCountdown = count;
                            bool deleteJob = false;
                            // There is no job to re-read, so only the timeout ends this wait; a
                            // timeout skips the copy check for this pass.
                            while (!snmp.IsDeviceReady(deviceType, logCountdown == count, true))
                            {
                                Thread.Sleep(500);
                                logCountdown--;
                                if (logCountdown <= 0)
                                {
                                    logCountdown = count;
                                    Logger.General().Info(queue.Name, "Before job start. Waiting for device is ready." + jobDebug);
                                }
                                if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyBeforeJobStartTimeout) <= DateTime.Now)
                                {
                                    deleteJob = true;
                                    break;
                                }
                            }
                            if (!deleteJob)
                            {
                                deleteJob = false;
                                bool countServiceMessageSend = false;
                                // The copy record is built from the queue alone; its cost and
                                // entries are filled in from the counters below.
                                RecordData accountingData = new Accounting(user).CreateCopyData(queue);
                                // jetzt kommt der Part der SMNP
                                bool counterForPriceCalculationWaitNotReady = Config.SnmpWaitForDeviceNotReadyBeforeJobStart;
                                // `countersBeforeRead` comes from the very first counter read before the
                                // loop. If that failed, copies are never accounted during the
                                // session.
                                if (countersBeforeRead)
                                {
                                    deviceNotReadyStart = DateTime.Now;
                                    logCountdown = count;
                                    // Same wait as the job path, but here a successful read ends
                                    // the loop whether or not TOTAL rose; only failed reads are
                                    // retried until the timeout.
                                    while (true)
                                    {
                                        logCountdown--;
                                        if (logCountdown <= 0)
                                        {
                                            logCountdown = count;
                                            if (counterForPriceCalculationWaitNotReady)
                                            {
                                                Logger.General().Info(queue.Name, "Waiting for Device is not ready." + jobDebug);
                                            }
                                            else
                                            {
                                                Logger.General().Info(queue.Name, "Waiting for SNMP counters have changed." + jobDebug);
                                            }
                                        }
                                        if (counterForPriceCalculationWaitNotReady)
                                        {
                                            if (!snmp.IsDeviceReady(deviceType, logCountdown == count, false))
                                            {
                                                Logger.General().Info(queue.Name, "Device not ready. Printing started." + jobDebug);
                                                break;
                                            }
                                            Thread.Sleep(500);
                                            if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForDeviceNotReadyBeforeJobStartTimeout) <= DateTime.Now)
                                            {
                                                Logger.General().Error(queue.Name, "Counters have not changed. Timeout reached. Will continue anyway." + jobDebug);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            bool countersRead = false;
                                            // The copy path always reads by SNMP table ID,
                                            // whatever the product, matching how countersBefore
                                            // was read before the loop.
                                            SnmpCounter counters = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out countersRead);
                                            if (countersRead)
                                            {
                                                if (counters.TOTAL > countersBefore.TOTAL)
                                                {
                                                    var changedCounters = snmp.GetChangedCounters(countersBefore, counters);
                                                    Logger.General().Info(queue.Name, "SNMP counters have changed. \n" + string.Join("; \n", changedCounters.Select(x => x.Key + " = " + x.Value.ToString()).ToArray()));

                                                    // change Instant-Feedback bei COPYA3 von A3 auf A4
                                                    // sonst wird in der Mobile App ein A3 spezifisches feedback angezeigt obwohl als A4 zu Kopieren ausgewählt wurde.
                                                    if (counters.COPY_A3 > countersBefore.COPY_A3)
                                                    {
                                                        // Same A3 adjustment as in the job path, for example
                                                        // 2 new A3 copies reduce COPY_A4 in the notification
                                                        // by 4.
                                                        int A3Copys = counters.COPY_A3 - countersBefore.COPY_A3;
                                                        counters.COPY_A4 -= (A3Copys * 2);
                                                    }
                                                    else if (counters.COPY_A3_COLOR > countersBefore.COPY_A3_COLOR)
                                                    {
                                                        int A3Copys = counters.COPY_A3_COLOR - countersBefore.COPY_A3_COLOR;
                                                        counters.COPY_A4_COLOR -= (A3Copys * 2);
                                                    }
                                                    service.sendSessionNotification(queue, "update", counters);

                                                    break;
                                                }
                                                Logger.Test().Info("SNMP counters have not  changed for Copy mode.");
                                                break;
                                            }
                                            Thread.Sleep(500);
                                            if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForCountersChangeAfterJobStartTimeout) <= DateTime.Now)
                                            {
                                                Logger.General().Error(queue.Name, "Counters have not changed. Timeout reached. Will continue anyway." + jobDebug);
                                                break;
                                            }
                                        }
                                    }

                                    if (deleteJob)
                                    {
                                        continue;
                                    }

                                    deleteJob = false;

                                    // The after-copy wait works like the job path's, without a job
                                    // to re-check; the timeout and the double check behave the
                                    // same.
                                    deviceNotReadyStart = DateTime.Now;
                                    logCountdown = count;
                                    bool deviceIsReady = false;
                                    do
                                    {
                                        bool wasTimeOut = false;
                                        while (!snmp.IsDeviceReady(deviceType, logCountdown == count, true))
                                        {
                                            Thread.Sleep(500);
                                            logCountdown--;
                                            if (logCountdown <= 0)
                                            {
                                                logCountdown = count;
                                                Logger.General().Info(queue.Name, "After job start. Waiting for device is ready." + jobDebug);
                                            }
                                            if (deviceNotReadyStart.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyAfterJobStartTimeout) <= DateTime.Now)
                                            {
                                                Logger.General().Error(queue.Name, "Waiting for device is ready. Timeout reached. Will continue anyway." + jobDebug);
                                                wasTimeOut = true;
                                                break;
                                            }
                                        }
                                        int deviceIsReadyWait = Config.SnmpWaitDoubleCheckDeviceIsReadyAfterJobStartWait;
                                        if (deviceIsReadyWait > 0 && !wasTimeOut)
                                        {
                                            Thread.Sleep(deviceIsReadyWait);
                                            if (snmp.IsDeviceReady(deviceType, true, true))
                                            {
                                                deviceIsReady = true;
                                            }
                                        }
                                        else
                                        {
                                            deviceIsReady = true;
                                        }
                                    } while (!deviceIsReady);

                                    if (deleteJob)
                                    {
                                        continue;
                                    }

                                    deleteJob = false;
                                    bool finalCountersRead = false;
                                    // The final copy read also goes by SNMP table ID, so the
                                    // difference below compares readings taken the same way.
                                    SnmpCounter finalCounters = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out finalCountersRead);
                                    if (finalCountersRead)
                                    {
                                        countServiceMessageSend = true;
                                        CounterResult counters = new CounterResult();
                                        // The differences here are taken from countersBefore: the
                                        // first read before the loop, or the reading stored after
                                        // the latest job's counters changed.
                                        counters.PRINT_A4 = finalCounters.PRINT_A4 - countersBefore.PRINT_A4;
                                        counters.PRINT_A4_COLOR = finalCounters.PRINT_A4_COLOR - countersBefore.PRINT_A4_COLOR;
                                        counters.PRINT_A3 = finalCounters.PRINT_A3 - countersBefore.PRINT_A3;
                                        counters.PRINT_A3_COLOR = finalCounters.PRINT_A3_COLOR - countersBefore.PRINT_A3_COLOR;
                                        counters.COPY_A4 = finalCounters.COPY_A4 - countersBefore.COPY_A4;
                                        counters.COPY_A4_COLOR = finalCounters.COPY_A4_COLOR - countersBefore.COPY_A4_COLOR;
                                        counters.COPY_A3 = finalCounters.COPY_A3 - countersBefore.COPY_A3;
                                        counters.COPY_A3_COLOR = finalCounters.COPY_A3_COLOR - countersBefore.COPY_A3_COLOR;
                                        counters.RECEIVEFAX = finalCounters.RECEIVEFAX - countersBefore.RECEIVEFAX;
                                        counters.SCAN4NET = finalCounters.SCAN4NET - countersBefore.SCAN4NET;
                                        counters.SCAN4MAIL = finalCounters.SCAN4MAIL - countersBefore.SCAN4MAIL;
                                        counters.SENDFAX = finalCounters.SENDFAX - countersBefore.SENDFAX;

                                        ISnmpTable snmpTable = DataBase.SnmpTableFactory.FindByOID(queue.DirectOrNull.SnmpTableID);
                                        // The same table-name adjustment as in the job path, with
                                        // only the first matching branch applied.
                                        if (snmpTable != null && snmpTable.Name.ToLowerInvariant().Contains("mx6070"))
                                        {
                                            if (counters.PRINT_A3 > 0 && counters.PRINT_A4 > 0)
                                            {
                                                counters.PRINT_A4 -= (counters.PRINT_A3 * 2);
                                            }
                                            else if (counters.PRINT_A3 > 0 && counters.COPY_A4 > 0)
                                            {
                                                counters.COPY_A4 -= (counters.PRINT_A3 * 2);
                                            }
                                            else if (counters.PRINT_A3_COLOR > 0 && counters.PRINT_A4_COLOR > 0)
                                            {
                                                counters.PRINT_A4_COLOR -= (counters.PRINT_A3_COLOR * 2);
                                            }
                                            else if (counters.PRINT_A3_COLOR > 0 && counters.COPY_A4_COLOR > 0)
                                            {
                                                counters.COPY_A4_COLOR -= (counters.PRINT_A3_COLOR * 2);
                                            }
                                        }

                                        // Priced per counter through GetPriceForSnmpAccounting, so
                                        // only the eight print and copy fields affect the cost.
                                        IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                                        accountingData.Cost = GetPriceForSnmpAccounting(priceTable, counters);
                                        accountingData.Copies = 1;
                                        accountingData.Prints.Clear();
                                        int bw = counters.getBWPages();
                                        int color = counters.getColorPages();
                                        if (queue.DirectOrNull.BwPrinter)
                                        {
                                            color = 0;
                                        }
                                        // With no job there is no duplex or format, so these
                                        // entries carry only colour and page count.
                                        if (bw > 0)
                                        {
                                            RecordData.Print p = new RecordData.Print();
                                            p.Color = false;
                                            p.Pages = bw;
                                            accountingData.Prints.Add(p);
                                        }
                                        if (color > 0)
                                        {
                                            RecordData.Print p = new RecordData.Print();
                                            p.Color = true;
                                            p.Pages = color;
                                            accountingData.Prints.Add(p);
                                        }

                                        Logger.General().Info(queue.Name, "SNMP changes bw=" + bw + " color=" + color + " --> cost=" + accountingData.Cost + (queue.DirectOrNull.BwPrinter ? " (BwPrinter)" : string.Empty) + jobDebug);
                                    }
                                }

                                if (!countServiceMessageSend)
                                {
                                    Logger.General().Error(queue.Name, "Can't read SNMP counters. Will do accounting without them." + jobDebug);
                                }
                            }
                        }
                    }
                    //Stop accounting
                    while (true)
                    {
                        // Stopping waits for the device to report Idle, checked every 5 s with no
                        // limit, and the queue stays registered until then.
                        if (snmp.GetPrinterStatus() == PrinterStatus.Idle) //Warten bis der Drucker nicht mehr am Drucken ist
                        {
                            try
                            {
                                bool successsc = false;
                                SnmpCounter countersAftersc = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out successsc);
                                if (successsc)
                                {
                                    // The "final" notification is sent only when the counters were
                                    // read; the worker ends either way.
                                    service.sendSessionNotification(queue, "final", countersAftersc);
                                }
                                RemoveSnmpAccountingRunning(queue.Oid);
                                Logger.General().Info(queue.Name, "SnmpAccounting stopped");
                                break;
                            }
                            catch (Exception)
                            {
                                // A failure while reading or notifying sends "logout" with an
                                // empty counter set instead of "final"; an exception from the
                                // status poll itself goes to the outer catch, which does the same.
                                Logger.General().Info(queue.Name, "Error on stopSnmpAccounting, send logout");
                                RemoveSnmpAccountingRunning(queue.Oid);
                                service.sendSessionNotification(queue, "logout", new SnmpCounter());
                                break;
                            }
                        }
                        Logger.General().Info(queue.Name, "Waiting for device will be IDLE");
                        Thread.Sleep(5000);
                    }
                }
                else
                {
                    // No DalvoVia targets this queue, so the worker unregisters and ends without
                    // any notification.
                    RemoveSnmpAccountingRunning(queue.Oid);
                }
            }
            catch (Exception e)
            {
                // Unregisters first, so a later StartForAllQueues can start the queue again, then
                // logs and sends "logout" with an empty counter set.
                RemoveSnmpAccountingRunning(queue.Oid);
                Logger.General().Error("Error while snmp accounting for queue '" + queue.Name + "'");
                Logger.General().Error(e);
                service.sendSessionNotification(queue, "logout", new SnmpCounter());
            }
        }

        /// <summary>
        /// Sums count times unit price over the eight print and copy fields; fax and scan fields
        /// add nothing. Only positive counts are added, so a negative difference such as -2 is
        /// ignored. Example: PRINT_A4 12 at PrintA4 5 plus COPY_A4_COLOR 2 at CopyA4Color 20 gives
        /// 60 + 40 = 100. With a null table it logs and returns 0.
        /// </summary>
        public int GetPriceForSnmpAccounting(IPriceTable priceTable, CounterResult result)
        {
            if (priceTable != null)
            {
                int price = 0;
                if (result.PRINT_A4 > 0)
                {
                    price += (result.PRINT_A4 * priceTable.PrintA4);
                }
                if (result.PRINT_A4_COLOR > 0)
                {
                    price += (result.PRINT_A4_COLOR * priceTable.PrintA4Color);
                }
                if (result.PRINT_A3 > 0)
                {
                    price += (result.PRINT_A3 * priceTable.PrintA3);
                }
                if (result.PRINT_A3_COLOR > 0)
                {
                    price += (result.PRINT_A3_COLOR * priceTable.PrintA3Color);
                }
                if (result.COPY_A4 > 0)
                {
                    price += (result.COPY_A4 * priceTable.CopyA4);
                }
                if (result.COPY_A4_COLOR > 0)
                {
                    price += (result.COPY_A4_COLOR * priceTable.CopyA4Color);
                }
                if (result.COPY_A3 > 0)
                {
                    price += (result.COPY_A3 * priceTable.CopyA3);
                }
                if (result.COPY_A3_COLOR > 0)
                {
                    price += (result.COPY_A3_COLOR * priceTable.CopyA3Color);
                }
                return price;
            }
            Logger.General().Error(null, "Can't find price ");
            return 0;
        }
    }
}
