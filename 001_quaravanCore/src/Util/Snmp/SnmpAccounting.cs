/*
 * Runs one background worker per SNMP-accounted direct queue; the worker takes the queue's pending
 * direct jobs one at a time, releases each to the device and bills it from the change in the
 * device's SNMP page counters. StartForAllQueues starts a thread per eligible queue, and each
 * thread builds a SnmpAccounting and calls StartSnmpAccounting. While working, that method keeps
 * the queue's OID in a static list shared by all workers and removes it on exit. For each job it
 * waits for the device to be ready, lets a checker delete, move or release the job, and reads
 * counters before and after printing. It records the difference as cost and pages, and falls back
 * to job-based pricing when counters cannot be read.
 */
namespace quaravan.Core.Util.Snmp
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using global::quaravan.Core.Log;
    using global::quaravan.Core.DB;
    using global::quaravan.Core.DB.PriceTable;
    using global::quaravan.Core.DB.SnmpTable;
    using global::quaravan.Core.Misc;
    using global::quaravan.Core.PrinterManager;
    using global::quaravan.Core.Util.Checker;
    using global::quaravan.Core.App;
    using global::quaravan.ToolBox.Cloud;
    using global::quaravan.ToolBox.Misc;
    using RecordData = global::quaravan.Core.App.RecordData;

    #endregion

    /// <summary>
    /// An instance holds the one queue it accounts, while the static members track which queues
    /// currently have a worker registered.
    /// </summary>
    internal sealed class SnmpAccounting
    {
        /// <summary>
        /// OIDs of queues whose worker has called AddSnmpAccountingRunning and not yet
        /// RemoveSnmpAccountingRunning. Every access in this class goes through synclock.
        /// </summary>
        private static List<OID> snmpAccountingRunning = new List<OID>();
        private static readonly object synclock = new object();

        /// <summary>
        /// The queue this instance accounts; StartSnmpAccounting reads it throughout and uses its
        /// OID for registration.
        /// </summary>
        private IQueue queue;

        public SnmpAccounting(IQueue queue)
        {
            this.queue = queue;
        }

        /// <summary>
        /// Starts workers only for Direct and IppDirect queues that have DirectOrNull set, are SNMP
        /// accounted and have no registered worker. The OID is added to the running list by the
        /// worker itself inside StartSnmpAccounting, not here.
        /// </summary>
        public static void StartForAllQueues()
        {            
            foreach ( IQueue queue in DataBase.QueueFactory.GetAllForTypes(QueueType.Direct, QueueType.IppDirect) )
            {
                if ( queue.DirectOrNull != null        &&
                     queue.DirectOrNull.IsSnmpAccounted &&
                     ! IsSnmpAccountingRunning(queue.Oid)
                )
                {                    
                    // The queue is handed to the new thread as its start parameter and cast back
                    // in StartSnmpAccountingThread.
                    new Thread(StartSnmpAccountingThread) { Name = SmallBusiness.GetNameForThread("StartForAllQueues") }.Start(queue);        
                }
            }
        }

        /// <summary>
        /// Thread entry point: it casts the parameter to IQueue and runs the worker, and any
        /// exception that escapes is logged to the system log so the thread ends without
        /// propagating it.
        /// </summary>
        private static void StartSnmpAccountingThread(object o)
        {
            try
            {
                SnmpAccounting pzp = new SnmpAccounting((IQueue)o);
                pzp.StartSnmpAccounting();
            }
            catch ( Exception e ) { Logger.System().Error(e); }
        }

        /// <summary>
        /// C# lock is re-entrant on the same thread, so Add and Remove can call this while already
        /// holding synclock.
        /// </summary>
        public static bool IsSnmpAccountingRunning(OID queueOid)
        {
            lock ( synclock )
            {
                if ( snmpAccountingRunning.Contains(queueOid) ) return true;
            }

            return false;
        }

        /// <summary>
        /// Adds only when absent, so the list holds each OID at most once.
        /// </summary>
        private static void AddSnmpAccountingRunning(OID queueOid)
        {
            lock ( synclock )
            {
                if ( ! IsSnmpAccountingRunning(queueOid) ) snmpAccountingRunning.Add(queueOid);
            }
        }

        /// <summary>
        /// Removes only when present, so calling it for an unregistered queue does nothing.
        /// </summary>
        private static void RemoveSnmpAccountingRunning(OID queueOid)
        {
            lock ( synclock )
            {
                if ( IsSnmpAccountingRunning(queueOid) ) snmpAccountingRunning.Remove(queueOid);
            }
        }

        /// <summary>
        /// Worker body for one queue: it resolves the device IP, detects the SNMP brand, then loops
        /// over the queue's jobs until FindOneForSnmpAccounting returns null. It unregisters the
        /// queue at the end, including after an exception.
        /// </summary>
        public void StartSnmpAccounting()
        {
            try
            {
                // Returns before registration, so a non-direct queue is never added to the running
                // list.
                if ( queue.DirectOrNull == null )
                {
                    Logger.General().Error(queue.Name, "Attempt to start snmp accounting on non-direct queue");
                    return;
                }

                // The configured IP may be empty; the retry loop below then asks the printer
                // manager for it.
                string queueIp = queue.DirectOrNull.IpAddress;

                AddSnmpAccountingRunning(queue.Oid);

                Logger.General().Info(queue.Name, "SnmpAccounting started. IP=" + queueIp);

                // The monitor supplies the address and port of the printer manager connector,
                // which is used for the IP lookup and for cancelling, resuming and moving jobs.
                IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
                PrinterManagerConnector pmConnector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);

                // Retries only while the IP is an empty string, up to 20 times with 1 s pauses, so
                // about 20 s at most. A SocketException is logged and retried, while any other
                // exception goes to the outer catch.
                int retryCount = 20;
                while ( queueIp == string.Empty && retryCount > 0 )
                {
                    try
                    {
                        List<IQueue> ql = new List<IQueue>();
                        ql.Add(queue);
                        // Asks for the IPs of a one-element list, so the first entry belongs to
                        // this queue.
                        queueIp = pmConnector.GetIpsForQueues(ql)[0];
                    }
                    catch ( SocketException e )
                    {
                        Logger.General().Warning(queue.Name, "Can't read IP address. (" + e.Message + "). Retries left: " + retryCount);
                    }

                    retryCount--;
                    Thread.Sleep(1000);
                }

                // IsNullOrEmpty also catches a null returned by the lookup, which the loop
                // condition above does not test.
                if ( string.IsNullOrEmpty(queueIp) )
                {
                    Logger.General().Error(queue.Name, "Can't read IP address. Will stop SNMP accounting.");
                    EventLogger.Error("event.snmp_accounting.no_ip_address", queue.Name);
                    // This return leaves the method before the cleanup block at its end, so the
                    // queue is unregistered here explicitly.
                    RemoveSnmpAccountingRunning(queue.Oid);
                    Logger.General().Info(queue.Name, "SnmpAccounting stopped");
                    return;
                }
                
                // One SNMP client for this IP is reused for every job of the queue.
                Snmp snmp = new Snmp(queueIp);

                // A detected brand is stored back into the queue configuration, while an Unknown
                // result falls back to the stored SnmpDeviceType.
                SnmpDeviceBrand snmpDeviceBrand = snmp.GetDeviceBrand();
                if ( snmpDeviceBrand == SnmpDeviceBrand.Unknown )
                {
                    //QUARAVAN-55383-CR-11 (print slider menu snmp) - always leave SnmpDeviceType field empty first since device type can be checked without queue too, if device type detection fails read from queue configuration
                    snmpDeviceBrand = queue.DirectOrNull.SnmpDeviceType;
                    Logger.General().Warning(queue.Name, "Can't read SnmpDeviceType. Reading from DB: " + snmpDeviceBrand.ToString());
                }
                else
                {
                    queue.DirectOrNull.SnmpDeviceType = snmpDeviceBrand;
                }

                Logger.General().Info(queue.Name, "SnmpDeviceBrand=" + snmpDeviceBrand.ToString());

                IJob job = null;
                // Each pass fetches the next job pending SNMP accounting for this queue. When none
                // is returned the loop ends and the worker unregisters and stops.
                while ( (job = DataBase.JobFactory.FindOneForSnmpAccounting(queue.Oid)) != null )
                {
                    // Number of 500 ms polls between progress log lines, e.g. 10 gives a line
                    // about every 5 s. IsDeviceReady gets true as its second argument when
                    // pollsUntilLog equals this value, i.e. on the first poll and right after each
                    // log line.
                    int consoleCount = Config.SnmpLogCount;

                    // Looking for user
                    IUser user = DataBase.UserFactory.FindByOID(job.UserOid);
                    // A job without a user is cancelled at the printer manager and its row
                    // deleted, and the loop goes on to the next job.
                    if ( user == null )
                    {
                        Logger.General().Error(queue.Name, "Can't find user for job '" + job.DocumentName + "' " + job.JobId + ". Will delete job now.");
                        EventLogger.Error("event.snmp_accounting", queue.Name + " (" + queueIp + ") Can't find user for job '" + job.DocumentName + "' " + job.JobId + ". Will delete job now.");

                        // Cancel job
                        pmConnector.CancelDirectJob(job, queue);

                        // QUARAVAN-30197 a forgotten job in sys_queue table
                        DataBase.JobFactory.Delete(job);

                        // We should not break since other jobs may have been send directly which do have a valid user and thus should be printed or moved
                    }
                    else
                    {
                        // The first string is appended to log lines and the second is the text of
                        // event log entries for this job.
                        string jobNameString = " User: '" + user.Name + "' Docname: '" + job.DocumentName + "'";
                        string eventLogInfo = "User: '" + user.Name + "' Docname: '" + job.DocumentName + "' Queue: '" + queue.Name + "' (" + queueIp + ")";

                        // The status is set before waiting; the move paths reset it to None.
                        job.SnmpAccountingStatus = SnmpAccountingStatus.Started;

                        DateTime startTime = DateTime.Now;
                        int pollsUntilLog = consoleCount;
                        bool jobDeleted = false;

                        // Pre-start wait: polls readiness every 500 ms and ends when the device is
                        // ready, the job row disappears or the timeout expires.
                        while ( ! snmp.IsDeviceReady(snmpDeviceBrand, pollsUntilLog == consoleCount, true) )
                        {
                            // The job row is gone from the database, so this job is skipped and
                            // the outer loop fetches the next one.
                            if ( DataBase.JobFactory.FindByOID(job.Oid) == null )
                            {
                                jobDeleted = true;
                                break;
                            }

                            Thread.Sleep(500);

                            pollsUntilLog--;
                            if ( pollsUntilLog <= 0 )
                            {
                                pollsUntilLog = consoleCount;
                                Logger.General().Info(queue.Name, "Before job start. Waiting for device is ready." + jobNameString);
                            }

                            // The timeout is Config.SnmpWaitForDeviceIsReadyBeforeJobStartTimeout
                            // in milliseconds, counted from startTime.
                            if ( startTime.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyBeforeJobStartTimeout) <= DateTime.Now )
                            {
                                IQueue moveToQueue = null;
                                // If HandleErrorDirectPrint returns true the job is cancelled and
                                // deleted. If it returns false, moveToQueue receives the target
                                // queue and the job is moved there.
                                if ( new JobErrorHandler().HandleErrorDirectPrint(queue, user, job, JobErrorReason.SnmpError, string.Format(Text.GetText("notification.snmp.before_start"), queueIp), out moveToQueue) )
                                {
                                    Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will be deleted." + jobNameString);
                                    EventLogger.Error("event.snmp_accounting.before_job_start", eventLogInfo);
                                    pmConnector.CancelDirectJob(job, queue);
                                    DataBase.JobFactory.Delete(job);
                                }
                                else
                                {
                                    Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will be moved to queue " + moveToQueue.Name + jobNameString);

                                    // job kiratasa normal sorba
                                    job.SnmpAccountingStatus = SnmpAccountingStatus.None;

                                    // The print object is removed before the job is handed to the
                                    // move call.
                                    job.RemovePrintObject();
                                    pmConnector.MoveDirectJobToVirualQueue(job, moveToQueue);
                                }

                                // After a timeout, the other pending jobs of this queue whose age
                                // already exceeds the same timeout are deleted or moved now rather
                                // than waiting for their own turn. For example, with a 60000 ms
                                // timeout, a job created 70 s ago is handled here and one created
                                // 30 s ago is left.
                                foreach ( IJob otherJob in DataBase.JobFactory.GetAllForSnmpAccounting(queue.Oid) )
                                {
                                    // Jobs are compared by JobId so the job just handled is
                                    // skipped.
                                    if ( otherJob.JobId != job.JobId )
                                    {
                                        // The other job is handled and logged as its own user's;
                                        // one without a user is left to the outer loop.
                                        IUser otherUser = DataBase.UserFactory.FindByOID(otherJob.UserOid);
                                        if ( otherUser != null && otherJob.Created.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyBeforeJobStartTimeout) <= DateTime.Now )
                                        {
                                            string otherJobNameString = " User: '" + otherUser.Name + "' Docname: '" + otherJob.DocumentName + "'";
                                            moveToQueue = null;
                                            if ( new JobErrorHandler().HandleErrorDirectPrint(queue, otherUser, otherJob, JobErrorReason.SnmpError, string.Format(Text.GetText("notification.snmp.before_start"), queueIp), out moveToQueue) )
                                            {
                                                Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will also be deleted." + otherJobNameString);
                                                EventLogger.Error("event.snmp_accounting.before_job_start", "User: '" + otherUser.Name + "' Docname: '" + otherJob.DocumentName + "' Queue: '" + queue.Name + "' (" + queueIp + ")");
                                                pmConnector.CancelDirectJob(otherJob, queue);
                                                DataBase.JobFactory.Delete(otherJob);
                                            }
                                            else
                                            {
                                                Logger.General().Error(queue.Name, "Before job start. Timeout reached. Job will also be moved to queue " + moveToQueue.Name + otherJobNameString);
                                                otherJob.SnmpAccountingStatus = SnmpAccountingStatus.None;
                                                otherJob.RemovePrintObject();
                                                pmConnector.MoveDirectJobToVirualQueue(otherJob, moveToQueue);
                                            }
                                        }
                                    }
                                }

                                // Marking the job as gone skips release and accounting, and the
                                // outer loop moves on.
                                jobDeleted = true;
                                break;
                            }
                        }

                        if ( ! jobDeleted )
                        {
                            jobDeleted = false;

                            // The checker decides among three outcomes: Delete cancels and deletes
                            // the job, a non-null MoveToQueue moves it, and otherwise the job is
                            // released and accounted.
                            JobCheckerResult jobCheckerResult = new JobChecker().CheckDirektJobAndHandleError(user, queue, job);
                            if ( jobCheckerResult.Delete )
                            {
                                pmConnector.CancelDirectJob(job, queue);
                                DataBase.JobFactory.Delete(job);
                            }
                            else
                            {
                                if ( jobCheckerResult.MoveToQueue != null )
                                {
                                    job.SnmpAccountingStatus = SnmpAccountingStatus.None;
                                    Logger.General().Error(queue.Name, "jobCheckerResult.MoveToQueue -> Job will be moved to " + jobCheckerResult.MoveToQueue.Name + jobNameString);
                                    job.RemovePrintObject();
                                    pmConnector.MoveDirectJobToVirualQueue(job, jobCheckerResult.MoveToQueue);
                                }
                                else
                                {
                                    // Raw direct or IPP jobs are released through a static
                                    // connector call. Other jobs are resumed by their WinspoolerId
                                    // on the queue's printer.
                                    if ( job.DirectRawPrint ) PrinterManagerConnector.ReleaseJobDirectRawOrIppPrint(job);
                                    else pmConnector.ResumeDirectJob(job.WinspoolerId, queue.Name);

                                    bool jobAccounted = false;    

                                    // The record is built from the database job before any
                                    // counters are read. The document name is then cut at the
                                    // first splitter, so a name of the form name + splitter + id
                                    // keeps only name.
                                    RecordData directRecordData = new Accounting(user).CreateDirectPrintDataFromDBJob(job, queue);
                                    if ( directRecordData.DocumentName.Contains(ToolBox.Misc.Common.SplitterBetweenNameAndJobId) )
                                    {
                                        directRecordData.DocumentName = directRecordData.DocumentName.Split(new string[] { ToolBox.Misc.Common.SplitterBetweenNameAndJobId }, StringSplitOptions.None)[0];
                                    }

                                    // Set by GetCounters to tell whether the baseline read
                                    // succeeded.
                                    bool snmpCountersReaded = false;
                                    SnmpCounter snmpCountersBefore = null;

                                    // Touch zero-cost mono print
                                    if ( Application.CSProduct == CSProduct.TALLEZO
                                      && Config.UseDalvoViaCommunicationProtocol
                                    )
                                    {
                                        // Under TALLEZO with UseDalvoViaCommunicationProtocol,
                                        // counters are read through the queue's SnmpTableID, which
                                        // gives the per-format values used below. Otherwise they
                                        // are read by device brand, which gives the BW and COLOR
                                        // values. The baseline is read after the job has been
                                        // released.
                                        snmpCountersBefore = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out snmpCountersReaded);
                                    }
                                    else
                                    {
                                        snmpCountersBefore = snmp.GetCounters(snmpDeviceBrand, out snmpCountersReaded);
                                    }

                                    // True waits for the device to turn not ready as the sign that
                                    // printing began, while false waits for the counters to rise.
                                    bool snmpWaitForDeviceNotReadyBeforeJobStart = Config.SnmpWaitForDeviceNotReadyBeforeJobStart;

                                    // Without a baseline, all waits and counter accounting are
                                    // skipped and jobAccounted stays false, so the fallback
                                    // pricing below is used.
                                    if ( snmpCountersReaded )
                                    {
                                        startTime = DateTime.Now;
                                        pollsUntilLog = consoleCount;

                                        // Start-detection loop: it ends on job deletion, on a
                                        // start signal, or on timeout, and a timeout still
                                        // continues to accounting.
                                        while ( true )
                                        {
                                            // A deleted job breaks out here and the check after
                                            // the loop skips to the next job.
                                            if ( DataBase.JobFactory.FindByOID(job.Oid) == null ) { jobDeleted = true; break; }

                                            pollsUntilLog--;
                                            if ( pollsUntilLog <= 0 )
                                            {
                                                pollsUntilLog = consoleCount;

                                                if ( snmpWaitForDeviceNotReadyBeforeJobStart )
                                                    Logger.General().Info(queue.Name, "Waiting for Device is not ready." + jobNameString);
                                                else
                                                    Logger.General().Info(queue.Name, "Waiting for SNMP counters have changed." + jobNameString);
                                            }

                                            // In not-ready mode, only readiness is polled, with
                                            // its own timeout
                                            // SnmpWaitForDeviceNotReadyBeforeJobStartTimeout, and
                                            // continue skips the counter comparison.
                                            if ( snmpWaitForDeviceNotReadyBeforeJobStart )
                                            {
                                                //QUARAVAN-55383-CR-11 (print slider menu snmp) - since counter polling interferes with the device taking time to enter a print job into its job queue, with performance concerns in mind, instead poll once
                                                if ( ! snmp.IsDeviceReady(snmpDeviceBrand, pollsUntilLog == consoleCount, false) ) // If there is a kyocera source communicator, we have to check the queue id for ready state.
                                                {
                                                    Logger.General().Info(queue.Name, "Device not ready. Printing started." + jobNameString);
                                                    break;
                                                }

                                                Thread.Sleep(500);

                                                if ( startTime.AddMilliseconds(Config.SnmpWaitForDeviceNotReadyBeforeJobStartTimeout) <= DateTime.Now )
                                                {
                                                    Logger.General().Error(queue.Name, "Counters have not changed. Timeout reached. Will continue anyway." + jobNameString);
                                                    break;
                                                }

                                                continue;
                                            }

                                            // Counter mode: a failed read leaves counterOnlyTest
                                            // false, so that poll counts as no change.
                                            bool counterOnlyTest = false;

                                            if ( Application.CSProduct == CSProduct.TALLEZO
                                              && Config.UseDalvoViaCommunicationProtocol
                                            )
                                            {
                                                SnmpCounter snmpCountersActual = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out counterOnlyTest);

                                                if ( counterOnlyTest )
                                                {
                                                    // Any rise of TOTAL counts as started. For example,
                                                    // TOTAL going from 1500 to 1501 breaks the loop.
                                                    if ( snmpCountersActual.TOTAL > snmpCountersBefore.TOTAL )
                                                    {
                                                        Logger.General().Info(queue.Name, "SNMP counters have changed." + jobNameString);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                SnmpCounter snmpCountersActual = snmp.GetCounters(snmpDeviceBrand, out counterOnlyTest);

                                                if ( counterOnlyTest )
                                                {
                                                    // A rise in either counter counts as started. For
                                                    // example, with a baseline of BW 1000 and COLOR 200,
                                                    // a reading of BW 1002 and COLOR 200 breaks the
                                                    // loop.
                                                    if ( snmpCountersActual.BW > snmpCountersBefore.BW || snmpCountersActual.COLOR > snmpCountersBefore.COLOR )
                                                    {
                                                        Logger.General().Info(queue.Name, "SNMP counters have changed." + jobNameString);
                                                        break;
                                                    }
                                                }
                                            }

                                            Thread.Sleep(500);

                                            // Uses SnmpWaitForCountersChangeAfterJobStartTimeout,
                                            // still measured from the startTime reset before this
                                            // loop.
                                            if ( startTime.AddMilliseconds(Config.SnmpWaitForCountersChangeAfterJobStartTimeout) <= DateTime.Now )
                                            {
                                                Logger.General().Error(queue.Name, "Counters have not changed. Timeout reached. Will continue anyway." + jobNameString);
                                                break;
                                            }
                                        }

                                        // The job disappeared while waiting, so it is neither
                                        // accounted nor deleted here.
                                        if ( jobDeleted ) continue;

                                        jobDeleted = false;

                                        // Post-print phase: it waits until the device reports
                                        // ready again before the final counter read.
                                        startTime = DateTime.Now;
                                        pollsUntilLog = consoleCount;

                                        // Set once readiness is confirmed, or when confirmation is
                                        // skipped. Until then the do loop repeats the ready-wait.
                                        bool consoleCount2doubleChecked = false;

                                        // Device is ready check after job delete sometime false first,
                                        // then true after a seconds. QUARAVAN-21761 wait a seconds and double check isDeviceReady
                                        do
                                        {
                                            // Set when the ready-wait times out, which skips the
                                            // double check so the loop ends after this pass.
                                            bool doNotCheckConsoleCounter = false;

                                            while ( ! snmp.IsDeviceReady(snmpDeviceBrand, pollsUntilLog == consoleCount, true) )
                                            {
                                                if ( DataBase.JobFactory.FindByOID(job.Oid) == null )
                                                {
                                                    jobDeleted = true;
                                                    break;
                                                }

                                                Thread.Sleep(500);

                                                pollsUntilLog--;
                                                if ( pollsUntilLog <= 0 )
                                                {
                                                    pollsUntilLog = consoleCount;
                                                    Logger.General().Info(queue.Name, "After job start. Waiting for device is ready." + jobNameString);
                                                }

                                                // startTime is not reset inside the do loop, so
                                                // repeated passes share one deadline of
                                                // SnmpWaitForDeviceIsReadyAfterJobStartTimeout.
                                                if ( startTime.AddMilliseconds(Config.SnmpWaitForDeviceIsReadyAfterJobStartTimeout) <= DateTime.Now )
                                                {
                                                    Logger.General().Error(queue.Name, "Waiting for device is ready. Timeout reached. Will continue anyway." + jobNameString);
                                                    doNotCheckConsoleCounter = true;
                                                    break;
                                                }
                                            }

                                            // Catches a deletion that broke the inner while, and
                                            // also one that happened just after it ended.
                                            if ( DataBase.JobFactory.FindByOID(job.Oid) == null )
                                            {
                                                jobDeleted = true;
                                                break;
                                            }

                                            // With a positive wait that has not timed out, the
                                            // code sleeps and asks again. For example, with a 1000
                                            // ms wait, a device that reports ready and then, 1 s
                                            // later, not ready sends the do loop back into the
                                            // ready-wait. A wait of zero or less accepts the first
                                            // ready result.
                                            int deviceReadyDoubleCheckWait = Config.SnmpWaitDoubleCheckDeviceIsReadyAfterJobStartWait;
                                            if ( deviceReadyDoubleCheckWait > 0 && ! doNotCheckConsoleCounter ) // copies and other optimus special communicator must wait for first fake snmp console counter
                                            {
                                                Thread.Sleep(deviceReadyDoubleCheckWait);
                                                if ( snmp.IsDeviceReady(snmpDeviceBrand, true, true) ) // If there is a kyocera source communicator, we have to check the queue id for ready state.
                                                {
                                                    consoleCount2doubleChecked = true;
                                                }
                                            }
                                            else
                                            {
                                                consoleCount2doubleChecked = true;
                                            }
                                        } while ( ! consoleCount2doubleChecked );

                                        if ( jobDeleted ) continue;

                                        jobDeleted = false;

                                        // If this final read fails, jobAccounted stays false and
                                        // fallback pricing applies even though the baseline was
                                        // read.
                                        bool counterCountReaded = false;

                                        if ( Application.CSProduct == CSProduct.TALLEZO
                                          && Config.UseDalvoViaCommunicationProtocol
                                        )
                                        {
                                            // The final per-format counters are subtracted from
                                            // the baseline field by field.
                                            SnmpCounter snmpCounterCurrent = snmp.GetCounters(queue.DirectOrNull.SnmpTableID, out counterCountReaded);

                                            if ( counterCountReaded )
                                            {
                                                jobAccounted = true;

                                                CounterResult c = new CounterResult();
                                                // For example, a baseline PRINT_A4 of 500 and a
                                                // final value of 512 give 12.
                                                c.PRINT_A4 = snmpCounterCurrent.PRINT_A4 - snmpCountersBefore.PRINT_A4;
                                                c.PRINT_A4_COLOR = snmpCounterCurrent.PRINT_A4_COLOR - snmpCountersBefore.PRINT_A4_COLOR;
                                                c.PRINT_A3 = snmpCounterCurrent.PRINT_A3 - snmpCountersBefore.PRINT_A3;
                                                c.PRINT_A3_COLOR = snmpCounterCurrent.PRINT_A3_COLOR - snmpCountersBefore.PRINT_A3_COLOR;
                                                c.COPY_A4 = snmpCounterCurrent.COPY_A4 - snmpCountersBefore.COPY_A4;
                                                c.COPY_A4_COLOR = snmpCounterCurrent.COPY_A4_COLOR - snmpCountersBefore.COPY_A4_COLOR;
                                                c.COPY_A3 = snmpCounterCurrent.COPY_A3 - snmpCountersBefore.COPY_A3;
                                                c.COPY_A3_COLOR = snmpCounterCurrent.COPY_A3_COLOR - snmpCountersBefore.COPY_A3_COLOR;

                                                ISnmpTable snmpTable = DataBase.SnmpTableFactory.FindByOID(queue.DirectOrNull.SnmpTableID);
                                                if ( snmpTable != null )
                                                {
                                                    // For a table whose name contains "mx6070" in any
                                                    // case, only the first matching branch applies and
                                                    // subtracts twice the A3 count. For example,
                                                    // PRINT_A3 = 3 and PRINT_A4 = 10 leave PRINT_A4 = 4.
                                                    if ( snmpTable.Name.ToLowerInvariant().Contains("mx6070") )
                                                    {
                                                        if ( c.PRINT_A3 > 0         && c.PRINT_A4 > 0 ) { c.PRINT_A4       -= ( c.PRINT_A3       * 2 ); }
                                                        else if ( c.PRINT_A3 > 0    && c.COPY_A4 > 0 )  { c.COPY_A4        -= ( c.PRINT_A3       * 2 ); }
                                                        else if ( c.PRINT_A3_COLOR > 0 && c.PRINT_A4_COLOR > 0 ) { c.PRINT_A4_COLOR  -= ( c.PRINT_A3_COLOR * 2 ); }
                                                        else if ( c.PRINT_A3_COLOR > 0 && c.COPY_A4_COLOR > 0 )  { c.COPY_A4_COLOR   -= ( c.PRINT_A3_COLOR * 2 ); }
                                                    }
                                                }

                                                // The cost comes from the queue's price table, or
                                                // the default one, applied to the per-format
                                                // differences.
                                                IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);

                                                directRecordData.Cost = new PriceCalculator().GetPriceForSnmpAccountingTalleZo(priceTable, c);
                                                // Copies is 1 because the counter differences
                                                // already cover every copy. Prints is cleared so any
                                                // entries from CreateDirectPrintDataFromDBJob are
                                                // replaced by counter-based ones.
                                                directRecordData.Copies = 1;
                                                directRecordData.Prints.Clear();

                                                int snmpPageCountChangesBw    = c.getBWPages();
                                                int snmpPageCountChangesColor = c.getColorPages();
                                                if ( queue.DirectOrNull.BwPrinter ) snmpPageCountChangesColor = 0; // a BW printer prints no colour pages

                                                // Only positive counts get a Print entry, so a zero
                                                // or negative difference adds nothing. Both entries
                                                // take duplex and format from the job.
                                                if ( snmpPageCountChangesBw > 0 )
                                                {
                                                    RecordData.Print p = new RecordData.Print();
                                                    p.Color = false;
                                                    p.Pages = snmpPageCountChangesBw;
                                                    p.Duplex = job.Duplex;
                                                    p.Format = job.Format;
                                                    directRecordData.Prints.Add(p);
                                                }

                                                if ( snmpPageCountChangesColor > 0 )
                                                {
                                                    RecordData.Print p = new RecordData.Print();
                                                    p.Color = true;
                                                    p.Pages = snmpPageCountChangesColor;
                                                    p.Duplex = job.Duplex;
                                                    p.Format = job.Format;
                                                    directRecordData.Prints.Add(p);
                                                }

                                                Logger.General().Info(queue.Name, "SNMP changes bw=" + snmpPageCountChangesBw.ToString() + " color=" + snmpPageCountChangesColor.ToString() + " --> cost=" + directRecordData.Cost.ToString() + (queue.DirectOrNull.BwPrinter ? " (BwPrinter)" : "") + jobNameString);
                                            }
                                        }
                                        else
                                        {
                                            SnmpCounter snmpCountersActual = snmp.GetCounters(snmpDeviceBrand, out counterCountReaded);

                                            if ( counterCountReaded )
                                            {
                                                jobAccounted = true;

                                                // For example, a baseline of BW 1000 and COLOR 200
                                                // and final readings of BW 1004 and COLOR 203 give 4
                                                // and 3.
                                                int snmpPageCountChangesBw = snmpCountersActual.BW - snmpCountersBefore.BW;
                                                int snmpPageCountChangesColor = snmpCountersActual.COLOR - snmpCountersBefore.COLOR;


                                                // With an unknown brand and a colour job, the whole
                                                // BW difference is billed as colour. For example, bw
                                                // 5 and color 0 become bw 0 and color 5.
                                                if ( snmpDeviceBrand == SnmpDeviceBrand.Unknown && job.Color )
                                                {
                                                    snmpPageCountChangesColor = snmpPageCountChangesBw;
                                                    snmpPageCountChangesBw = 0;
                                                }

                                                // Zeroed before the price call below, so a BW
                                                // printer is charged only for BW pages on this path.
                                                if ( queue.DirectOrNull.BwPrinter ) snmpPageCountChangesColor = 0; // a BW printer prints no colour pages

                                                // Price is computed from the queue's pricing using
                                                // the page counts together with the job's duplex and
                                                // format.
                                                directRecordData.Cost = new PriceCalculator().GetDirectPrintPriceForSnmpAccounting(queue, snmpPageCountChangesBw, snmpPageCountChangesColor, job.Duplex, job.Format);
                                                directRecordData.Copies = 1;
                                                directRecordData.Prints.Clear();

                                                if ( snmpPageCountChangesBw > 0 )
                                                {
                                                    RecordData.Print p = new RecordData.Print(); p.Color = false; p.Pages = snmpPageCountChangesBw; p.Duplex = job.Duplex; p.Format = job.Format;
                                                    directRecordData.Prints.Add(p);
                                                }

                                                if ( snmpPageCountChangesColor > 0 )
                                                {
                                                    RecordData.Print p = new RecordData.Print(); p.Color = true; p.Pages = snmpPageCountChangesColor; p.Duplex = job.Duplex; p.Format = job.Format;
                                                    directRecordData.Prints.Add(p);
                                                }

                                                Logger.General().Info(queue.Name, "SNMP changes bw=" + snmpPageCountChangesBw.ToString() + " color=" + snmpPageCountChangesColor.ToString() + " --> cost=" + directRecordData.Cost.ToString() + (queue.DirectOrNull.BwPrinter ? " (BwPrinter)" : "") + jobNameString);
                                            }
                                        }
                                    }

                                    // Reached when the baseline or the final counter read failed;
                                    // the cost then comes from the job's own data.
                                    if ( ! jobAccounted )
                                    {
                                        Logger.General().Error(queue.Name, "Can't read SNMP counters. Will do accounting without them." + jobNameString);

                                        // TALLEZO prices from the queue's price table, and the
                                        // other products use the queue's direct print price.
                                        if ( Application.CSProduct == CSProduct.TALLEZO )
                                        {
                                            IPriceTable priceTable = DataBase.PriceTableFactory.GetForQueueOrDefault(queue);
                                            directRecordData.Cost = new PriceCalculator().GetPrintPriceTallezo(priceTable, job);
                                        }
                                        else
                                        {
                                            directRecordData.Cost = new PriceCalculator().GetDirectPrintPrice(queue, job);
                                        }

                                        RecordData.Print printOrCopy = new RecordData.Print();
                                        printOrCopy.Color = job.Color;
                                        // Pages times copies, where copies of zero or less count
                                        // as 1. For example, 4 pages and 3 copies give 12, and 4
                                        // pages and 0 copies give 4.
                                        printOrCopy.Pages = job.Pages * ( job.Copies > 0 ? job.Copies : 1 );
                                        printOrCopy.Duplex = job.Duplex;
                                        printOrCopy.Format = job.Format;
                                    }

                                    directRecordData.Project = job.ProjectName;
                                    directRecordData.Subproject = job.SubprojectName;

                                    // The record is written first and the job row is deleted
                                    // afterwards, so the deletion happens only after
                                    // RecordPrintDirect returns without throwing.
                                    Accounting accounting = new Accounting(user);
                                    accounting.RecordPrintDirect(directRecordData, true);

                                    DataBase.JobFactory.Delete(job);
                                }
                            }
                        }
                    }
                }                                
            }
            catch ( Exception e )
            {
                // Any exception ends the job loop for this queue, with the queue name logged
                // before the exception itself.
                Logger.System().Error("Error while snmp accounting for queue '" + queue.Name + "'");
                Logger.System().Error(e);
            }

            // Reached after the loop ends normally or after an exception, but not after the early
            // returns above. Exceptions raised here are swallowed so the thread ends quietly.
            try
            {
                RemoveSnmpAccountingRunning(queue.Oid);
                Logger.General().Info(queue.Name, "SnmpAccounting stopped");
            }
            catch ( Exception ) { }
        }
    }
}
