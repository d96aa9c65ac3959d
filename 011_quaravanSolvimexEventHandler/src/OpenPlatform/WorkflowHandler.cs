/*
 * Polls the stored workflow jobs on a background thread when not in cloud mode, groups them by
 * device and then by user, fetches the device's operation logs for their IDs in batches, books the
 * print, copy, scan, fax and erase entries through Accounting, and deletes the booked job rows.
 * GetInstance creates the one instance, whose constructor starts the thread, and Run clears the
 * static handler field when it ends so that a later GetInstance call can start a new one. After
 * print entries are booked, the next single-print job may be released, or single print reset on
 * low paper, low balance or release failure. Logout runs once a user has no incomplete jobs left
 * and a logout event workflow exists.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.Solvimex;
using quaravan.Core.Util;
using quaravan.Core.Util.Checker;
using quaravan.Core.Util.Snmp;
using quaravan.Solvimex.Connector.OpenPlatform;
using quaravan.Solvimex.EventHandler.Log;
using quaravan.ToolBox;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace quaravan.Solvimex.EventHandler.OpenPlatform
{
    /// <summary>
    /// This class handles jobs reported by the jobs interface (workflows).
    /// </summary>
    sealed class WorkflowHandler
    {
        /// <summary>
        /// Creates the handler only when none exists and returns nothing. In cloud mode the
        /// constructor starts no thread, so Run never clears the field and later calls do nothing.
        /// </summary>
        public static void GetInstance()
        {
            if (handler == null)
                handler = new WorkflowHandler();
        }

        /// <summary>
        /// The polling thread is started only in non-cloud mode; the instance itself holds no other
        /// state.
        /// </summary>
        private WorkflowHandler()
        {
            // only legacy mode
            if (!Core.App.Config.CloudMode)
            {
                new Thread(new ThreadStart(Run)) { Name = SmallBusiness.GetNameForThread() }.Start();
            }
        }
        //***************************************************************
        private void Run()
        {
            // Declared outside the loop but re-read from config on every pass, so turning debug
            // logging on or off takes effect without a restart.
            bool debug = false;
            try
            {
                // The loop has no exit condition; it ends only when an exception escapes the
                // per-device handling, which the outer catch logs before the finally clears the
                // handler.
                while (true)
                {
                    debug = Core.App.Config.DebugProcessWorkflows;

                    // Get List of all Workflows
                    var workflows = DataBase.EbxWorkflowFactory.GetAllToHandle();
                    if (debug)
                    {
                        Logger.System().Info("DebugProcessWorkflows found " + workflows.Count.ToString());
                    }

                    // Workflows of a device whose ID is not found are skipped and stay stored, so
                    // they are picked up again on the next pass.
                    var devices = workflows.GroupBy(wf => wf.DeviceId).ToList();
                    devices.ForEach(devGroup =>
                    {
                        IDevice device = DataBase.DeviceFactory.FindByOID(devGroup.Key);
                        if (device != null)
                        {
                            OutputManager outputManager;
                            try
                            {
                                // One OutputManager per device is shared by all users of that
                                // device; if getting it or processing any user throws, the
                                // remaining users of that device are skipped for this pass.
                                outputManager = OutputManager.GetInstance(device, "OpenPlatform.WorkflowHandler.ProcessWorkflows");

                                var users = devGroup.GroupBy(wf => wf.UserId).ToList();
                                users.ForEach(userGroup =>
                                {
                                    // A workflow whose user is not found is skipped and stays
                                    // stored for the next pass.
                                    IUser user = DataBase.UserFactory.FindByOID(userGroup.Key);
                                    if (user != null)
                                    {
                                        // The start tick count is only a marker written into both
                                        // debug lines, so a start line can be paired with its end
                                        // line.
                                        int tickCountStart = Environment.TickCount;
                                        if (debug)
                                        {
                                            Logger.General().Info(device.IpAddress, "DebugProcessWorkflows start for user=" + user.Name + " count=" + userGroup.ToList().Count.ToString() + " @" + tickCountStart.ToString());
                                        }

                                        Stopwatch stopWatch = new Stopwatch();
                                        stopWatch.Start();
                                        ProcessWorkflows(device, user, userGroup.ToList(), outputManager);
                                        if (debug)
                                        {
                                            Logger.General().Info(device.IpAddress, "DebugProcessWorkflows end in " + stopWatch.ElapsedMilliseconds.ToString() + " ms for user=" + user.Name + " count=" + userGroup.ToList().Count.ToString() + " @" + tickCountStart.ToString());
                                        }
                                    }
                                });
                            }
                            catch (Exception ex)
                            {
                                Logger.General().Error(device.IpAddress, "Error while getting OutputManager to get workflows. Exception: " + ex);
                                // On a login failure the thread sleeps ten minutes, which pauses
                                // polling for every device, not only the failing one.
                                if (ex.Message.Contains("Invalid user name/password combination"))
                                {
                                    EventLogger.Error("event.workflow.wrong_pass", new string[] { device.UniqueIdentifier });
                                    Thread.Sleep(TimeSpan.FromMinutes(10));
                                }
                            }
                        }
                    });

                    Thread.Sleep(_1sec);
                }
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
            finally
            {
                // Clearing the static field lets GetInstance create a new handler and thread after
                // this one has stopped.
                handler = null;
            }
        }
        //***************************************************************
        private void ProcessWorkflows(IDevice device, IUser user, List<IEbxWorkflow> workflows, OutputManager outputManager)
        {
            try
            {
                bool debug = Core.App.Config.DebugProcessWorkflows;

                var accounting = new Accounting(user);
                var converter = new LogEntryConverter(user, device);
                Core.Util.PriceCalculator.Prices prices = new Core.Util.PriceCalculator().GetPrices(user, device);

                List<string> workflowsToGet;
                operationLogType opLog;
                int skipNumber = 0;
                // Batch size from config. With 25 workflows and a size of 10 the batches are items
                // 0 to 9, 10 to 19 and 20 to 24, and the remaining count goes 25, 15, 5, 0, which
                // ends the loop.
                int takeNumber = Core.App.Config.ProcessWorkflowsNumberAtOnce;
                int numberOfWorkflowsToGo = workflows.Count;
                while (numberOfWorkflowsToGo > 0)
                {
                    try
                    {
                        // skipNumber is post-incremented, so after this line skipNumber - 1 is the
                        // index of the batch just taken; the delete below and the catch path both
                        // rely on that.
                        workflowsToGet = workflows.Skip((skipNumber++) * takeNumber).Take(takeNumber).Select(wf => wf.WorkflowId.ToString()).ToList();

                        // One request fetches the logs of every workflow ID in the batch.
                        opLog = outputManager.GetLogsForWorkflows(workflowsToGet);

                        // The full list, not only the batch, is passed so that Account can find
                        // project data for any entry's workflow ID.
                        Account(device, accounting, converter, prices, workflows, opLog);

                        numberOfWorkflowsToGo -= workflowsToGet.Count;
                        // Deletes only the jobs of this batch; later batches stay until they are booked.
                        DataBase.EbxWorkflowFactory.Delete(workflows.Skip((skipNumber - 1) * takeNumber).Take(takeNumber).Select(wf => wf.Oid).ToList(), "accounted");
                    }
                    catch (Exception ex)
                    {
                        // Example: 25 workflows, batch size 10, second batch fails. skipNumber is
                        // 2, so items 10 to 24 are fetched one by one, each decrementing the count
                        // from 15 to 0, which ends the while loop.
                        Logger.General().Info(device.IpAddress, "Error while reading workflows for user '" + user.Name + "' >>> try each workflow. ex: '" + ex);
                        // if we could not get workflows then iterate through the workflows one by one,
                        // from this batch on, as the earlier batches are booked already
                        workflows.Skip((skipNumber - 1) * takeNumber).ToList().ForEach(workflow =>
                        {
                            operationLogType singleOpLog = null;
                            try
                            {
                                // Fetches and books the log of a single workflow, so one bad
                                // workflow no longer blocks the others.
                                singleOpLog = outputManager.GetLogForWorkflowId(workflow.WorkflowId.ToString());
                                Account(device, accounting, converter, prices, new List<IEbxWorkflow>() { workflow }, singleOpLog);

                                numberOfWorkflowsToGo--;
                                DataBase.EbxWorkflowFactory.Delete(workflow, "accounted");
                            }
                            catch (Exception ie)
                            {
                                // Matches the exact message thrown by Account when the log or its
                                // job log is missing; such workflows are deleted with that reason.
                                if (ie.Message == "operationLogType == null or operationLogType.JobLog == null")
                                {
                                    DataBase.EbxWorkflowFactory.Delete(workflow, "operationLogType == null");
                                    Logger.General().Info(device.IpAddress, "WorkflowID '" + workflow.WorkflowId + "' for user '" + user.Name + "' deleted because " + ie.Message);
                                }
                                else
                                {
                                    Logger.General().Error(device.IpAddress, "Error while reading workflow >>> WorkflowID '" + workflow.WorkflowId + "' user:'" + user.Name + "' ex: " + ie.Message);
                                    // Set only when it has no value, so the time of the first
                                    // failure is kept; the row itself is not deleted here.
                                    if (!workflow.MarkedAsDeleted.HasValue)
                                    {
                                        Logger.General().Error(device.IpAddress, "WorkflowID '" + workflow.WorkflowId + "' marked as deleted. Exception= " + ie);
                                        workflow.MarkedAsDeleted = DateTime.Now;
                                    }
                                }
                                // The count drops on failure too, so the one-by-one pass always
                                // brings the batch loop to its end.
                                numberOfWorkflowsToGo--;
                            }
                        });
                    }

                    // Pause between batches of the same user.
                    Thread.Sleep(_1sec);
                }

                // printing will have finished at this point so we can check for remaining jobs
                if (DataBase.EbxWorkflowFactory.GetAllNotCompleted(device, user).Count == 0
                    && DataBase.EbxWorkflowFactory.GetLogoutEventWorkflow(device, user) != null)
                {
                    // Reached only after all batches, when the device and user have no incomplete
                    // workflows left and a logout event workflow is stored for them.
                    NotificationService.GetInstance().LogoutProcess(device, user);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so Run goes on with the next user.
                Logger.System().Error(ex);
            }
        }

        //***************************************************************
        /// <summary>
        /// accounts print, copy, scan, fax and erase logs
        /// </summary>
        /// <param name="device">Device from that logs are</param>
        /// <param name="accounting">Accounting class for User to that logs will be accounted</param>
        /// <param name="converter">a Converter used for converting log to recordData</param>
        /// <param name="prices">Prices defined for User. Used for calculation of balance which may cause release pending jobs.</param>
        /// <param name="workflows">workflows the logs belong to</param>
        /// <param name="opLog">Logs to account</param>
        private void Account(IDevice device, Accounting accounting, LogEntryConverter converter, Core.Util.PriceCalculator.Prices prices
            , List<IEbxWorkflow> workflows, operationLogType opLog)
        {
            // A missing log or job log makes Account throw a fixed message that ProcessWorkflows
            // matches to delete the workflow.
            if (opLog != null && opLog.JobLog != null)
            {
                if (opLog.JobLog.PrintLog != null)
                {
                    // Tracks the workflow IDs booked in this call's print log, so a repeated entry
                    // is only warned about and not booked twice; the check does not reach across
                    // calls.
                    List<string> wfIds = new List<string>();
                    foreach (printLogEntryType entry in opLog.JobLog.PrintLog.PrintLogEntry)
                    {
                        if (wfIds.Contains(entry.WorkflowId))
                        {
                            string errStatusCode = string.Empty;
                            // Reading the status code is guarded so a missing BasicInfo still lets
                            // the warning be logged, with an empty code.
                            try { errStatusCode = entry.BasicInfo.StatusCode; } catch (Exception) { }
                            Logger.General().Warning(device.IpAddress, "Workflow with ID " + entry.WorkflowId + " (Error: " + errStatusCode + " Docname:" + entry.DocumentName + ") was already accounted.");
                        }
                        else
                        {
                            // If the converter returns null nothing is booked, but the workflow ID
                            // is still recorded, so a later entry with that ID counts as a
                            // duplicate.
                            RecordData rd = converter.CreateDataFromPrintLogEntry(entry, prices);
                            if (rd != null)
                            {
                                if (Core.App.Config.AccountPrintOpe)
                                {
                                    // The parameter is reassigned, so the new accounting stays in
                                    // use for later print entries, the copy, scan, fax and erase
                                    // logs and the single-print checks below. Example: current
                                    // user "anna", entry "Bob": a Bob accounting is made and a
                                    // later "bob" entry needs no new lookup.
                                    if (accounting.User.Name.ToLower() != rd.Username.ToLower())
                                    {
                                        accounting = new Accounting(DataBase.UserFactory.FindByNameOrAlias(rd.Username, true));
                                    }
                                }
                                accounting.RecordPrint(rd, device, true);
                            }
                            wfIds.Add(entry.WorkflowId);
                        }
                    }

                    // Single-print release only applies when the user's settings delete jobs on
                    // logout or on error.
                    if (accounting.User.Ewb.WorkflowDeleteOnLogout || accounting.User.Ewb.WorkflowDeleteOnError)
                    {
                        // Each check below sets this flag, and the balance check runs only if the
                        // paper check did not, so single print is reset at most once by these
                        // checks.
                        bool singlePrintStop = false;
                        // The SNMP drawer query is made only when the user's low-paper setting is
                        // on, since the && short-circuits.
                        if (PrintSettingsChecker.CheckDoNotPrintIfLowPaper(accounting.User) && new Snmp(device).IsOneDrawerLowOrEmpty(out string drawerText, out string ipName, out string snmpCommunityName))
                        {
                            Logger.General().Info(device.IpAddress, "ResetEwbSinglePrint and DoNotPrintIfLowPaper for user " + accounting.User.Name + " because " + drawerText);
                            DataBase.JobFactory.ResetEwbSinglePrint(device, accounting.User, "DoNotPrintIfLowPaper");
                            singlePrintStop = true;
                        }

                        if (!singlePrintStop && (accounting.User.AccountingType == UserAccType.Balance || accounting.User.AccountingType == UserAccType.QuotaAndBalance))
                        {
                            // A balance of zero or below stops single print; for example 0 stops
                            // and 1 lets the next job be released.
                            int ewbBalance = new BalanceChecker().GetBalanceEwb(accounting.User, device);
                            if (ewbBalance <= 0)
                            {
                                Logger.General().Info(device.IpAddress, "ResetEwbSinglePrint for user " + accounting.User.Name + " because balance=" + ewbBalance);
                                DataBase.JobFactory.ResetEwbSinglePrint(device, accounting.User, "NotEnoughBalance");
                                singlePrintStop = true;
                            }
                        }

                        // release next job
                        try
                        {
                            // At most one job is released per call, so single print advances by
                            // one job each time a print log is booked.
                            IJob job = singlePrintStop ? null : DataBase.JobFactory.GetNextForEwbSinglePrint(device, accounting.User);
                            if (job != null)
                            {
                                new Printing(device, accounting.User).ReleaseJobsEmbedded(new List<IJob>() { job }, out _);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A release failure also resets single print, so the next job is not
                            // retried automatically.
                            Logger.General().Error(device.UniqueIdentifier, "ResetEwbSinglePrint for user " + accounting.User.Name + " because PrintRelease Error= " + ex);
                            DataBase.JobFactory.ResetEwbSinglePrint(device, accounting.User, "PrintReleaseError");
                        }
                    }
                }

                if (opLog.JobLog.CopyLog != null)
                {
                    foreach (copyLogEntryType entry in opLog.JobLog.CopyLog.CopyLogEntry)
                    {
                        // Entries are matched by comparing the workflow ID as a string; without a
                        // match the project and subproject are empty and the ID passed is 0.
                        IEbxWorkflow copyWorkflow = workflows.Find(wf => wf.WorkflowId.ToString() == entry.WorkflowId);
                        RecordData rd = converter.CreateDataFromCopyLogEntry(entry, prices, copyWorkflow == null ? string.Empty : copyWorkflow.Project, copyWorkflow == null ? string.Empty : copyWorkflow.Subproject, copyWorkflow == null ? 0 : copyWorkflow.WorkflowId);
                        if (rd != null)
                        {
                            accounting.RecordCopy(rd, device, true);
                        }
                    }
                }

                if (opLog.JobLog.ScanLog != null)
                {
                    foreach (scanLogEntryType entry in opLog.JobLog.ScanLog.ScanLogEntry)
                    {
                        IEbxWorkflow scanWorkflow = workflows.Find(wf => wf.WorkflowId.ToString() == entry.WorkflowId);
                        RecordData rd = converter.CreateDataFromScanLogEntry(entry, prices, scanWorkflow == null ? string.Empty : scanWorkflow.Project, scanWorkflow == null ? string.Empty : scanWorkflow.Subproject, scanWorkflow == null ? 0 : scanWorkflow.WorkflowId);
                        if (rd != null)
                        {
                            accounting.RecordScan(rd, device, true);
                        }
                    }
                }

                if (opLog.JobLog.FaxLog != null)
                {
                    if (opLog.JobLog.FaxLog.FaxSentLog != null)
                    {
                        foreach (faxSentLogEntryType entry in opLog.JobLog.FaxLog.FaxSentLog.FaxSentLogEntry)
                        {
                            IEbxWorkflow faxWorkflow = workflows.Find(wf => wf.WorkflowId.ToString() == entry.WorkflowId);
                            RecordData rd = converter.CreateDataFromFaxLogEntry(entry, faxWorkflow == null ? string.Empty : faxWorkflow.Project, faxWorkflow == null ? string.Empty : faxWorkflow.Subproject, faxWorkflow == null ? 0 : faxWorkflow.WorkflowId);
                            if (rd != null)
                            {
                                accounting.RecordFaxSent(rd, device, true);
                            }
                        }
                    }

                    if (opLog.JobLog.FaxLog.FaxReceptionLog != null)
                    {
                        // Fax receptions are not booked; their log is only written as JSON.
                        Logger.General().Warning(device.IpAddress, "FaxReceptionLog will not be accounted. FaxReceptionLog=" + Tools.ObjectToJson(opLog.JobLog.FaxLog.FaxReceptionLog));
                    }
                }

                if (opLog.JobLog.EraseLog != null)
                {
                    foreach (eraseLogEntryType entry in opLog.JobLog.EraseLog.EraseLogEntry)
                    {
                        IEbxWorkflow eraseWorkflow = workflows.Find(wf => wf.WorkflowId.ToString() == entry.WorkflowId);
                        RecordData rd = converter.CreateDataFromEraseLogEntry(entry, eraseWorkflow == null ? string.Empty : eraseWorkflow.Project, eraseWorkflow == null ? string.Empty : eraseWorkflow.Subproject, eraseWorkflow == null ? 0 : eraseWorkflow.WorkflowId);
                        if (rd != null)
                        {
                            // Erase entries are booked without prices and without the extra flag
                            // the other Record calls pass.
                            accounting.RecordEraseEbx(rd, device);
                        }
                    }
                }

            }
            else
            {
                Logger.General().Info(device.IpAddress, "operationLogType == null or operationLogType.JobLog == null");
                throw new Exception("operationLogType == null or operationLogType.JobLog == null");
            }
        }

        /// <summary>
        /// Milliseconds, used for the pauses between polling passes and between batches.
        /// </summary>
        private static readonly int _1sec = 1000;
        /// <summary>
        /// Holds the running handler, or null when none exists or its thread has ended.
        /// </summary>
        private static WorkflowHandler handler = null;
    }
}
