/*
 * Applies rule actions to one print job found by its job ID: deleting it, moving it to a queue
 * given as host\queue, changing its owner, setting conversion flags, project, subproject,
 * teamprint-private and popup type, and testing the owner's directory group membership. Each
 * action reloads the job through DataBase.JobFactory on every call. The shorter overloads forward
 * with an empty rule name and doNotification false. The full overload logs, builds a localized
 * message that names the rule only when one is given, and on request creates a notification and,
 * if configured, an email. Failures inside an action are caught and logged rather than thrown, and
 * the two checks then return false.
 */
using quaravan.Core.App;
using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Auth;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.Util.Checker;
using quaravan.Core.PrinterManager;
using quaravan.Core.Util;
using quaravan.ToolBox.Misc;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using MailTemplate = quaravan.Core.DB.MailTemplate;

namespace quaravan.Core.Rules
{
    /// <summary>
    /// Each instance is bound to a single job ID at construction and holds no other state. Calls on
    /// the same instance therefore see whatever the database holds at that moment, including the
    /// effects of earlier calls such as a raised RuleCounter.
    /// </summary>
    internal sealed class PyJobActions
    {
        /// <summary>
        /// Lookup key for every action. It is also the ID quoted in every log and event message,
        /// including the ones written when no job with this ID exists. Only the constructor assigns
        /// it.
        /// </summary>
        private string JobID;

        /// <summary>
        /// The ID is stored as given, without any check. An unknown ID only shows up later, when an
        /// action logs that the job was not found.
        /// </summary>
        public PyJobActions(string jobID)
        {
            JobID = jobID;
        }

        /// <summary>
        /// Shortest form: with no rule name the message text without the rule name is chosen, and
        /// no notification is created.
        /// </summary>
        public void Delete()
        {
            Delete(string.Empty, false);
        }

        /// <summary>
        /// Same as the full overload with doNotification false. The rule name still goes into the
        /// message text, which is then built but not delivered.
        /// </summary>
        public void Delete(string ruleName)
        {
            Delete(ruleName, false);
        }

        /// <summary>
        /// Deletes the job first and only then reads its document name, owner, client and queue,
        /// from the job object already in memory. A requested notification therefore reports a
        /// deletion that has already happened. The queue is looked up only to put its name into the
        /// email.
        /// </summary>
        public void Delete(string ruleName, bool doNotification)
        {
            try
            {
                // A null result means no job with this ID exists. The else branch logs this, and
                // nothing is deleted.
                IJob JOB = DataBase.JobFactory.FindByJobId(JobID);
                if (JOB != null)
                {
                    // Logged under the job ID before the deletion, so the entry exists even if the
                    // removal below throws.
                    Logger.General("Delete").Info(JOB.JobId, "Rule --> Delete job with ID:" + JOB.JobId);
                    // Deletion goes through JobRemover with the reason DeletedByRule. The job is
                    // passed as a one-element list.
                    new JobRemover().DeleteJobsNoSourceLog(new List<IJob> { JOB }, EcoReason.DeletedByRule);
                    // Resolved from the queue ID the deleted job still carries. Only queue.Name is
                    // used, and only in the email.
                    IQueue queue = DataBase.QueueFactory.FindByOID(JOB.QueueId);

                    string notificationMessage = string.Empty;
                    // The two text keys differ in their placeholders. In both, {0} is the document
                    // name, and the rule variant also fills {1} with the rule name. A null rule
                    // name and an empty one both choose the shorter text.
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.delete"), JOB.DocumentName);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.delete.rule_name"), JOB.DocumentName, ruleName);
                    }

                    if (doNotification)
                    {
                        // The notification goes to the job's owner, looked up by the owner OID,
                        // for the job's client, with the shared message head as its title.
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(JOB.UserOid), JOB.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        // The email is an extra step on top of the notification record. It depends
                        // only on the global setting, not on the rule.
                        if (App.Config.UseEmailNotification)
                        {
                            // The delete template receives the job, the queue name and the rule
                            // name as named arguments.
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_delete_job_with_id, job: JOB, queueName: queue.Name, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    // A missing job is reported twice: in the general log under the job ID, and in
                    // the event log under the shared key event.rules.error.
                    Logger.General("Delete").Error(JobID, "Can't delete Job with ID '" + JobID + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                            "Can't delete Job with ID '" + JobID + "' because ID was not found in DataBase.");
                }
            }
            catch (Exception e)
            {
                // The message line is written first as a readable entry, then the exception itself
                // for its details. The event log receives only the message.
                Logger.General("Delete").Error(JobID, "Exception while deleting Job with ID '" + JobID + "': " + e.Message);
                Logger.General("Delete").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while deleting Job with ID '" + JobID + "': " + e.Message);
            }
        }

        /// <summary>
        /// Forwards with no rule name and no notification.
        /// </summary>
        public void MoveTo(string monitorQueue)
        {
            MoveTo(monitorQueue, string.Empty, false);
        }

        /// <summary>
        /// Forwards with doNotification false, so the move is only logged.
        /// </summary>
        public void MoveTo(string monitorQueue, string ruleName)
        {
            MoveTo(monitorQueue, ruleName, false);
        }

        /// <summary>
        /// Moves the job to another queue named as host\queue. The host part is matched against
        /// monitor host names and then IP addresses, and the queue part against that monitor's
        /// queues. Rules move a job at most once, and never while it has a print object. What
        /// follows depends on the target queue type. Direct and EbxDirect targets also run a
        /// JobChecker, whose result can delete the job or send it to another queue.
        /// </summary>
        public void MoveTo(string monitorQueue, string ruleName, bool doNotification)
        {
            try
            {
                // Example: "srv01\Sales" splits into host "srv01" and queue "Sales". A string
                // without a backslash gives one part and is rejected below. With more backslashes,
                // as in "a\b\c", only the first two parts are used and "c" is ignored.
                string[] parts = monitorQueue.Split('\\');

                if (parts.Length < 2)
                {
                    // A malformed target is only logged. The job is not even looked up.
                    Logger.General("MoveTo").Error(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because queue has not the format hostname\\queue");
                    EventLogger.Error("event.rules.error",
                        "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because queue has not the format hostname\\queue");
                    return;
                }
                else
                {
                    string hostName = parts[0];
                    string queueName = parts[1];

                    // The host part may be either a host name or an IP address. The IP lookup runs
                    // only when no monitor has that host name.
                    IMonitor monitor = DataBase.MonitorFactory.FindByHostName(hostName);
                    if (monitor == null)
                        monitor = DataBase.MonitorFactory.FindByIP(hostName);

                    if (monitor != null)
                    {
                        // The queue is searched only among the queues of the resolved monitor, so
                        // a queue with the same name on another host is not found.
                        IQueue queue = DataBase.QueueFactory.FindByName(monitor.Oid, queueName, false);

                        if (queue != null)
                        {
                            // The job is read only after the monitor and queue are known. A bad
                            // target is therefore reported as such even when the job ID is also
                            // unknown.
                            IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                            if (Job != null)
                            {
                                // RuleCounter above zero means a rule already moved this job,
                                // since every move branch below raises it. Refusing here keeps a
                                // job from being moved a second time. The refusal is logged as
                                // Info only, not as an event error.
                                if (Job.RuleCounter > 0)
                                {
                                    Logger.General("MoveTo").Info(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because job was already moved.");
                                    return;
                                }

                                // A job that has a print object is not moved. The refusal quotes
                                // the print status.
                                if (Job.PrintOrNull != null)
                                {
                                    //job is currently being processed
                                    Logger.General("MoveTo").Error(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because job is currently being printed (" + Job.PrintOrNull.Status.ToString() + ")");
                                    EventLogger.Error("event.rules.error",
                                        "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' becausejob is currently being printed (" + Job.PrintOrNull.Status.ToString() + ")");
                                    return;
                                }

                                // The job's current queue, read before any change. Its type later
                                // tells whether the job was still waiting in a direct queue or had
                                // already been released.
                                IQueue sourceQueue = DataBase.QueueFactory.FindByOID(Job.QueueId);

                                // Only the listed queue types do anything. For any other type no
                                // case matches, and the method returns without changing the job or
                                // writing a log line.
                                switch (queue.Type)
                                {
                                    case QueueType.Virtual:
                                    case QueueType.IppVirtual:
                                        Logger.General("MoveTo").Info(Job.JobId, "Rule --> MoveTo virtual queue '" + monitorQueue + "'");
                                        // For virtual targets the move is unconditional: the
                                        // counter rises, then the queue changes, and no JobChecker
                                        // is involved.
                                        Job.RuleCounter++;
                                        Job.ChangeQueue(queue);
                                        // The move texts take the document name as {0} and the
                                        // target queue name as {1}. The rule variant adds the rule
                                        // name as {2}.
                                        string notificationMessage = string.Empty;
                                        if (string.IsNullOrEmpty(ruleName))
                                        {
                                            notificationMessage = string.Format(Text.GetText("notification.rule.move"), Job.DocumentName, queue.Name);
                                        }
                                        else
                                        {
                                            notificationMessage = string.Format(Text.GetText("notification.rule.move.rule_name"), Job.DocumentName, queue.Name, ruleName);
                                        }
                                        if (doNotification)
                                        {
                                            // The notification and email are created after the
                                            // queue change, so for virtual targets they describe a
                                            // move that has already happened.
                                            INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                                            if (App.Config.UseEmailNotification)
                                            {
                                                Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_move_to_virtual_queue, job: Job, queueName: queue.Name, ruleName: ruleName);
                                            }
                                        }
                                        break;
                                    // EbxDirect targets need a device attached to the queue and an
                                    // owner that exists. If either is missing, the move is refused
                                    // before RuleCounter changes.
                                    case QueueType.EbxDirect:
                                        {
                                            string notificationMessagePersonal = string.Empty;
                                            // The queue's TargetDeviceID names the device the job
                                            // is checked against and released to. A queue without
                                            // a matching device cannot take the job.
                                            IDevice targetDevice = DataBase.DeviceFactory.FindByOID(queue.TargetDeviceID);
                                            if (targetDevice == null)
                                            {
                                                // queue is no personal queue
                                                Logger.General("MoveTo").Error(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because no Solvimex device was not found for this queue");
                                                EventLogger.Error("event.rules.error",
                                                    "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because no Solvimex device was not found for this queue");
                                                return;
                                            }

                                            // The owner is needed as an IUser, both for the
                                            // JobChecker and for the release below.
                                            IUser JobUser = DataBase.UserFactory.FindByOID(Job.UserOid);
                                            if (JobUser == null)
                                            {
                                                // USER WAS NOT FOUND
                                                Logger.General("MoveTo").Error(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because user from Job (" + Job.UserName + ") was not found in database");
                                                EventLogger.Error("event.rules.error",
                                                    "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because user from Job (" + Job.UserName + ") was not found in database");
                                                return;
                                            }
                                            Logger.General("MoveTo").Info(Job.JobId, "Rule --> MoveTo EbxDirect queue '" + monitorQueue + "'");
                                            // The counter rises before the JobChecker runs. A job
                                            // that the check deletes, redirects or leaves in place
                                            // still counts as moved, and later MoveTo calls refuse
                                            // it.
                                            Job.RuleCounter++;
                                            if (string.IsNullOrEmpty(ruleName))
                                            {
                                                notificationMessagePersonal = string.Format(Text.GetText("notification.rule.move"), Job.DocumentName, queue.Name);
                                            }
                                            else
                                            {
                                                notificationMessagePersonal = string.Format(Text.GetText("notification.rule.move.rule_name"), Job.DocumentName, queue.Name, ruleName);
                                            }

                                            // The notification is created before the check result
                                            // is known. It can announce the move even when the
                                            // check then deletes or redirects the job.
                                            if (doNotification)
                                            {
                                                INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessagePersonal, false);
                                                if (App.Config.UseEmailNotification)
                                                {
                                                    Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_move_to_ebxdirect_queue, job: Job, queueName: queue.Name, ruleName: ruleName);
                                                }
                                            }

                                            // The checker's result carries a Reason, a Delete flag
                                            // and an optional MoveToQueue, and the code below
                                            // branches on all three.
                                            JobCheckerResult result = new JobChecker().CheckEbxDirektJobAndHandleError(JobUser, targetDevice, Job, queue);
                                            // A source queue of type Direct or IppDirect is taken
                                            // to mean the job had not been released yet, so it is
                                            // only re-queued. Otherwise the job is released again
                                            // on the target device.
                                            if (sourceQueue.Type == QueueType.Direct || sourceQueue.Type == QueueType.IppDirect) //Job was not released (for example via quick copy)
                                            {
                                                // With Ok, the queue changes to the target.
                                                // Otherwise the job is deleted if the result asks
                                                // for it, else moved to the queue the result names,
                                                // else left where it is. The breaks leave the switch
                                                // early.
                                                if (result.Reason == JobErrorReason.Ok)
                                                {
                                                    Job.ChangeQueue(queue);
                                                }
                                                else
                                                {
                                                    if (result.Delete)
                                                    {
                                                        new JobRemover().DeleteJobsNoSourceLog(new List<IJob> { Job }, EcoReason.DeletedByRule);
                                                        break;
                                                    }
                                                    else if (result.MoveToQueue != null)
                                                    {
                                                        // The redirect target comes from the checker, not
                                                        // from the rule, so the job can end up in a queue
                                                        // the rule never named.
                                                        Job.ChangeQueue(result.MoveToQueue);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // For a released job, a failed check leaves the job
                                                // untouched. Only an Ok result leads to a release on
                                                // the target device.
                                                if (result.Reason == JobErrorReason.Ok)
                                                {
                                                    //Job was already released: release it...
                                                    if (targetDevice.Type != DeviceType.None)
                                                    {
                                                        // Login processing for the owner runs first, and
                                                        // only for devices whose type is not None.
                                                        new LoginInitProcess().ProcessAtNewJob(targetDevice, JobUser, JobUser.Name);
                                                    }
                                                    if (Job.PrintOrNull == null)
                                                    {
                                                        // The release needs a print object bound to the
                                                        // target device. One is created here, or an existing
                                                        // one is pointed at the device.
                                                        Job.CreatePrintObject(targetDevice, JobUser);
                                                    }
                                                    else
                                                    {
                                                        Job.PrintOrNull.SetDevice(targetDevice);
                                                    }
                                                    // Keep is cleared before the job is released through
                                                    // Printing for this device and owner.
                                                    Job.PrintOrNull.Keep = false;
                                                    new Printing(targetDevice, JobUser).ReleaseJobs(new List<IJob> { Job });
                                                }
                                            }
                                        }
                                        break;
                                    // Direct targets go through CheckDirektJobAndHandleError. A
                                    // job that had not been released is only re-queued. A released
                                    // one is handed to the monitor's PrinterManager, to be printed
                                    // and accounted on the direct queue.
                                    case QueueType.Direct:
                                    case QueueType.IppDirect:
                                        {
                                            Logger.General("MoveTo").Info(Job.JobId, "Rule --> MoveTo direct queue '" + monitorQueue + "'");
                                            // As in the EbxDirect branch, the counter rises before
                                            // the check, so the job counts as moved whatever the
                                            // result.
                                            Job.RuleCounter++;
                                            // set new queue info, so MoveTo continuing after print with IPP/SPL and new account record
                                            string notificationMessageDirekt = string.Empty;
                                            if (string.IsNullOrEmpty(ruleName))
                                            {
                                                notificationMessageDirekt = string.Format(Text.GetText("notification.rule.move"), Job.DocumentName, queue.Name);
                                            }
                                            else
                                            {
                                                notificationMessageDirekt = string.Format(Text.GetText("notification.rule.move.rule_name"), Job.DocumentName, queue.Name, ruleName);
                                            }

                                            // As in the EbxDirect branch, the notification comes
                                            // before the check. It may announce a move that the
                                            // check then replaces with a deletion or a redirect.
                                            if (doNotification)
                                            {
                                                INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessageDirekt, false);
                                                if (App.Config.UseEmailNotification)
                                                {
                                                    Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_move_to_direct_queue, job: Job, queueName: queue.Name, ruleName: ruleName);
                                                }
                                            }

                                            // The owner is fetched by OID and handed to the
                                            // checker and, for a released job, to a new print
                                            // object.
                                            IUser jobUser = DataBase.UserFactory.FindByOID(Job.UserOid);
                                            // Unlike the EbxDirect check, this one takes no
                                            // device, only the owner, the target queue and the
                                            // job.
                                            JobCheckerResult result = new JobChecker().CheckDirektJobAndHandleError(jobUser, queue, Job);
                                            // Same split as for EbxDirect: a job still in a direct
                                            // source queue is only re-queued, according to the
                                            // check.
                                            if (sourceQueue.Type == QueueType.Direct || sourceQueue.Type == QueueType.IppDirect) //Job was not released (for example via quick copy)
                                            {
                                                if (result.Reason == JobErrorReason.Ok)
                                                {
                                                    Job.ChangeQueue(queue);
                                                }
                                                else
                                                {
                                                    if (result.Delete)
                                                    {
                                                        new JobRemover().DeleteJobsNoSourceLog(new List<IJob> { Job }, EcoReason.DeletedByRule);
                                                        break;
                                                    }
                                                    else if (result.MoveToQueue != null)
                                                    {
                                                        // As above, the checker's queue replaces the rule's
                                                        // target, and the break ends the switch.
                                                        Job.ChangeQueue(result.MoveToQueue);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // For a released job with an Ok result, QueueId is
                                                // set directly rather than through ChangeQueue. A
                                                // print object is then prepared, and the job is sent
                                                // to the PrinterManager. Non-Ok results delete or
                                                // redirect the job as in the branch above.
                                                if (result.Reason == JobErrorReason.Ok)
                                                {
                                                    //Job was already released: release it...
                                                    Job.QueueId = queue.Oid;
                                                    // usedJob is the job actually sent. It is the job
                                                    // itself when there is no print object or the print
                                                    // object is not marked Keep, and a duplicate
                                                    // otherwise.
                                                    IJob usedJob = null;
                                                    if (Job.PrintOrNull == null)
                                                    {
                                                        usedJob = Job;
                                                        // A missing print object is created for the target
                                                        // queue and the owner.
                                                        usedJob.CreatePrintObject(queue, jobUser);
                                                    }
                                                    else
                                                    {
                                                        if (Job.PrintOrNull.Keep)
                                                        {
                                                            // With Keep set, the duplicate is what gets sent,
                                                            // and the print object is removed from the original
                                                            // job.
                                                            usedJob = DataBase.JobFactory.Duplicate(Job);
                                                            Job.RemovePrintObject();
                                                        }
                                                        else
                                                        {
                                                            usedJob = Job;
                                                        }
                                                    }
                                                    // The file name follows the job format: a job ID of
                                                    // "4711" gives "4711.IPP" for an IPP job and
                                                    // "4711.SPL" otherwise.
                                                    usedJob.PrintOrNull.FileName = usedJob.IsIpp ? usedJob.JobId + ".IPP" : usedJob.JobId + ".SPL";
                                                    // The PrinterManager address and port come from the
                                                    // monitor resolved earlier from the host part.
                                                    PrinterManagerConnector connector = new PrinterManagerConnector(monitor.IpAddress, monitor.Port);
                                                    Logger.General("MoveTo").Info(Job.JobId, "Sending PrintVirtualJobsToDirectQueue to PrinterManager " + monitor.IpAddress + ":" + monitor.Port);
                                                    // The chosen job is sent as a one-element list,
                                                    // together with the target queue.
                                                    connector.PrintAndAccountVirtualJobsToDirectQueue(new List<IJob> { usedJob }, queue);
                                                }
                                                else if (result.Delete)
                                                {
                                                    new JobRemover().DeleteJobsNoSourceLog(new List<IJob> { Job }, EcoReason.DeletedByRule);
                                                }
                                                else if (result.MoveToQueue != null)
                                                {
                                                    // When the check neither allows, deletes nor
                                                    // redirects, the job keeps its source queue, but
                                                    // RuleCounter stays raised.
                                                    Job.ChangeQueue(result.MoveToQueue);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // No job exists for the ID. This is reached only after the monitor
                                // and queue were found.
                                Logger.General("MoveTo").Error(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because ID was not found in DataBase.");

                                EventLogger.Error("event.rules.error",
                                    "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because ID was not found in DataBase.");

                                return;
                            }
                        }
                        else
                        {
                            // The message names the monitor's host name, IP and port, so the
                            // PrinterManager that was searched can be identified.
                            Logger.General("MoveTo").Error(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because queue was not found at PrinterManager '" + monitor.HostName + "' (" + monitor.IpAddress + ":" + monitor.Port + ")");
                            EventLogger.Error("event.rules.error",
                                "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because queue was not found at PrinterManager '" + monitor.HostName + "' (" + monitor.IpAddress + ":" + monitor.Port + ")");
                            return;
                        }
                    }
                    else
                    {
                        // Neither the host name lookup nor the IP lookup matched the host part.
                        Logger.General("MoveTo").Error(JobID, "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because monitor was not found at PrinterManager '" + hostName + "'");

                        EventLogger.Error("event.rules.error",
                            "Can't move Job with ID '" + JobID + "' to queue '" + monitorQueue + "' because monitor was not found at PrinterManager '" + hostName + "'");
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Covers failures anywhere in the move, including the JobChecker, deletion and the
                // PrinterManager call. Changes made before the failure, such as a raised
                // RuleCounter, are not undone by this block.
                Logger.General("MoveTo").Error(JobID, "Exception while moving Job with ID '" + JobID + "' to queue '" + monitorQueue + "': " + e.Message);
                Logger.General("MoveTo").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while moving Job with ID '" + JobID + "' to queue '" + monitorQueue + "': " + e.Message);
            }
        }

        /// <summary>
        /// Forwards with no rule name and no notification.
        /// </summary>
        public void ChangeUser(string newUser)
        {
            ChangeUser(newUser, string.Empty, false);
        }

        public void ChangeUser(string newUser, string ruleName)
        {
            ChangeUser(newUser, ruleName, false);
        }

        /// <summary>
        /// Reassigns the job to the user named by newUser, which is looked up by name, alias or
        /// UPN. The notification is created before the change, so it goes to the previous owner. It
        /// quotes the old user name next to newUser as typed, not the resolved user's name.
        /// </summary>
        public void ChangeUser(string newUser, string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    // user
                    IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(newUser, true);

                    // An unknown name leaves the job unchanged and is reported as an error.
                    if (user != null)
                    {
                        Logger.General("ChangeUser").Info(Job.JobId, "Rule --> ChangeUser to '" + newUser + "'");
                        string notificationMessage = string.Empty;
                        if (string.IsNullOrEmpty(ruleName))
                        {
                            // {0} is the document name, {1} the current owner's name and {2}
                            // newUser as passed in. The rule variant adds the rule name as {3}.
                            notificationMessage = string.Format(Text.GetText("notification.rule.change_user"), Job.DocumentName, Job.UserName, newUser);
                        }
                        else
                        {
                            notificationMessage = string.Format(Text.GetText("notification.rule.change_user.rule_name"), Job.DocumentName, Job.UserName, newUser, ruleName);
                        }

                        if (doNotification)
                        {
                            INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                            if (App.Config.UseEmailNotification)
                            {
                                Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_change_user, job: Job, username: Job.UserName, newUsername: newUser, ruleName: ruleName);
                            }
                        }
                        // The change comes last because the notification above reads UserOid and
                        // UserName. Read after the change, they would address the new owner
                        // instead.
                        Job.ChangeUser(user);
                    }
                    else
                    {
                        // USER WAS NOT FOUND
                        Logger.General("ChangeUser").Error(JobID, "Can't change user for Job with ID '" + JobID + "' to '" + newUser + "' because user was not found in DataBase.");

                        EventLogger.Error("event.rules.error",
                            "Can't change user for Job with ID '" + JobID + "' to '" + newUser + "' because user was not found in DataBase.");

                        return;
                    }
                }
                else
                {
                    // An unknown job ID ends here, before the user name is resolved.
                    Logger.General("ChangeUser").Error(JobID, "Can't change user for Job with ID '" + JobID + "' to '" + newUser + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't change user for Job with ID '" + JobID + "' to '" + newUser + "' because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup, the notification or the change itself ends here.
                // The job may keep its old owner.
                Logger.General("ChangeUser").Error(JobID, "Exception while changing user of Job with ID '" + JobID + "' to new user '" + newUser + "': " + e.Message);
                Logger.General("ChangeUser").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while changing user of Job with ID '" + JobID + "' to new user '" + newUser + "': " + e.Message);
            }
        }

        public void ConvertToDuplex()
        {
            ConvertToDuplex(string.Empty, false);
        }

        public void ConvertToDuplex(string ruleName)
        {
            ConvertToDuplex(ruleName, false);
        }

        /// <summary>
        /// Only sets ScriptConvertToDuplex on the job; this method does no conversion itself. The
        /// flag is only ever set here, never cleared, so it adds to any flags set by earlier calls.
        /// </summary>
        public void ConvertToDuplex(string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("ConvertToDuplex").Info(Job.JobId, "Rule --> ConvertToDuplex");
                    Job.ScriptConvertToDuplex = true;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        // {0} is the document name. The rule variant adds the rule name as {1}.
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.duplex"), Job.DocumentName);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.duplex.rule_name"), Job.DocumentName, ruleName);
                    }

                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_duplex, job: Job, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    // An unknown job ID leaves nothing changed and is reported in both logs.
                    Logger.General("ConvertToDuplex").Error(JobID, "Can't convert Job with ID '" + JobID + "' to duplex because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't convert Job with ID '" + JobID + "' to duplex because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("ConvertToDuplex").Error(JobID, "Exception while converting Job with ID '" + JobID + "' to duplex: " + e.Message);
                Logger.General("ConvertToDuplex").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while converting Job with ID '" + JobID + "' to duplex: " + e.Message);
            }
        }

        public void ConvertToBW()
        {
            ConvertToBW(string.Empty, false);
        }

        public void ConvertToBW(string ruleName)
        {
            ConvertToBW(ruleName, false);
        }

        /// <summary>
        /// Sets ScriptConvertToBW alone. A job that already has ScriptConvertToDuplex from an
        /// earlier call keeps it, which gives the same flags as ConvertToDuplexBW, but with the
        /// black-and-white text and template.
        /// </summary>
        public void ConvertToBW(string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("ConvertToBW").Info(Job.JobId, "Rule --> ConvertToBW");
                    Job.ScriptConvertToBW = true;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        // Same placeholders as the duplex text: {0} is the document name, and the
                        // rule name is {1} when present.
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.bw"), Job.DocumentName);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.bw.rule_name"), Job.DocumentName, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_bw, job: Job, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("ConvertToBW").Error(JobID, "Can't convert Job with ID '" + JobID + "' to BW because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't convert Job with ID '" + JobID + "' to BW because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("ConvertToBW").Error(JobID, "Exception while converting Job with ID '" + JobID + "' to BW: " + e.Message);
                Logger.General("ConvertToBW").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while converting Job with ID '" + JobID + "' to BW: " + e.Message);
            }
        }

        public void ConvertToDuplexBW()
        {
            ConvertToDuplexBW(string.Empty, false);
        }

        public void ConvertToDuplexBW(string ruleName)
        {
            ConvertToDuplexBW(ruleName, false);
        }

        /// <summary>
        /// Both flags are set in one call, so a single notification with its own template covers
        /// both.
        /// </summary>
        public void ConvertToDuplexBW(string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("ConvertToDuplexBW").Info(Job.JobId, "Rule --> ConvertToDuplexBW");
                    Job.ScriptConvertToDuplex = true;
                    Job.ScriptConvertToBW = true;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        // The combined texts use their own keys and are not built from the duplex
                        // and black-and-white texts.
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.duplex_bw"), Job.DocumentName);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.duplex_bw.rule_name"), Job.DocumentName, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_convert_to_duplex_bw, job: Job, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("ConvertToDuplexBW").Error(JobID, "Can't convert Job with ID '" + JobID + "' to duplex and BW because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't convert Job with ID '" + JobID + "' to duplex and BW because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("ConvertToDuplexBW").Error(JobID, "Exception while converting Job with ID '" + JobID + "' to duplex and BW: " + e.Message);
                Logger.General("ConvertToDuplexBW").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while converting Job with ID '" + JobID + "' to duplex and BW: " + e.Message);
            }
        }

        public void ConvertToEB()
        {
            ConvertToEB(string.Empty, false);
        }

        public void ConvertToEB(string ruleName)
        {
            ConvertToEB(ruleName, false);
        }

        /// <summary>
        /// Sets ScriptConvertToEB, the flag the log messages call erasable blue. The same rules as
        /// for the other conversion methods apply.
        /// </summary>
        public void ConvertToEB(string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("ConvertToEB").Info(Job.JobId, "Rule --> ConvertToEB");
                    Job.ScriptConvertToEB = true;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        // {0} is the document name. The rule variant adds the rule name as {1}.
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.eb"), Job.DocumentName);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.eb.rule_name"), Job.DocumentName, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_convert_to_eb, job: Job, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("ConvertToEB").Error(JobID, "Can't convert Job with ID '" + JobID + "' to erasable blue because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't convert Job with ID '" + JobID + "' to erasable blue because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("ConvertToEB").Error(JobID, "Exception while converting Job with ID '" + JobID + "' to erasable blue: " + e.Message);
                Logger.General("ConvertToEB").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while converting Job with ID '" + JobID + "' to erasable blue: " + e.Message);
            }
        }

        public void ConvertToDuplexEB()
        {
            ConvertToDuplexEB(string.Empty, false);
        }

        public void ConvertToDuplexEB(string ruleName)
        {
            ConvertToDuplexEB(ruleName, false);
        }

        /// <summary>
        /// Sets duplex and erasable blue together, as ConvertToDuplexBW does for black and white.
        /// </summary>
        public void ConvertToDuplexEB(string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("ConvertToDuplexEB").Info(Job.JobId, "Rule --> ConvertToDuplexEB");
                    Job.ScriptConvertToDuplex = true;
                    Job.ScriptConvertToEB = true;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        // The combined duplex and erasable-blue texts use their own keys.
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.duplex_eb"), Job.DocumentName);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.convert.duplex_eb.rule_name"), Job.DocumentName, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_convert_to_duplex_eb, job: Job, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("ConvertToDuplexEB").Error(JobID, "Can't convert Job with ID '" + JobID + "' to duplex and EB because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't convert Job with ID '" + JobID + "' to duplex and EB because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("ConvertToDuplexEB").Error(JobID, "Exception while converting Job with ID '" + JobID + "' to duplex and EB: " + e.Message);
                Logger.General("ConvertToDuplexEB").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while converting Job with ID '" + JobID + "' to duplex and EB: " + e.Message);
            }
        }

        public void SetProject(string value)
        {
            SetProject(value, string.Empty, false);
        }

        public void SetProject(string value, string ruleName)
        {
            SetProject(value, ruleName, false);
        }

        /// <summary>
        /// Stores value as the project name without validation, so an empty string is stored as
        /// given. The email uses the template context Unknown, unlike the conversion actions, which
        /// each have their own template.
        /// </summary>
        public void SetProject(string value, string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("SetProject").Info(Job.JobId, "Rule --> SetProject (" + value + ")");
                    Job.ProjectName = value;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        // {0} is the document name and {1} the project value. The rule variant
                        // adds the rule name as {2}.
                        notificationMessage = string.Format(Text.GetText("notification.rule.project"), Job.DocumentName, value);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.project.rule_name"), Job.DocumentName, value, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.Unknown, job: Job, username: Job.UserName, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("SetProject").Error(JobID, "Can't set project for Job with ID '" + JobID + "' to '" + value + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't set project for Job with ID '" + JobID + "' to '" + value + "' because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("SetProject").Error(JobID, "Exception while setting project for Job with ID '" + JobID + "' to '" + value + "': " + e.Message);
                Logger.General("SetProject").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while setting project for Job with ID '" + JobID + "' to '" + value + "': " + e.Message);
            }
        }

        public void SetSubproject(string value)
        {
            SetSubproject(value, string.Empty, false);
        }

        public void SetSubproject(string value, string ruleName)
        {
            SetSubproject(value, ruleName, false);
        }

        /// <summary>
        /// Same pattern as SetProject, but it writes SubprojectName and uses the sub_project text
        /// keys.
        /// </summary>
        public void SetSubproject(string value, string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("SetSubproject").Info(Job.JobId, "Rule --> SetSubproject (" + value + ")");
                    Job.SubprojectName = value;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        // {0} is the document name and {1} the subproject value. The rule variant
                        // adds the rule name as {2}.
                        notificationMessage = string.Format(Text.GetText("notification.rule.sub_project"), Job.DocumentName, value);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.sub_project.rule_name"), Job.DocumentName, value, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.Unknown, job: Job, username: Job.UserName, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("SetSubproject").Error(JobID, "Can't set subproject for Job with ID '" + JobID + "' to '" + value + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't set subproject for Job with ID '" + JobID + "' to '" + value + "' because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("SetSubproject").Error(JobID, "Exception while setting subproject for Job with ID '" + JobID + "' to '" + value + "': " + e.Message);
                Logger.General("SetSubproject").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while setting subproject for Job with ID '" + JobID + "' to '" + value + "': " + e.Message);
            }
        }

        public void SetTeamprintPrivate(bool value)
        {
            SetTeamprintPrivate(value, string.Empty, false);
        }

        public void SetTeamprintPrivate(bool value, string ruleName)
        {
            SetTeamprintPrivate(value, ruleName, false);
        }

        /// <summary>
        /// value picks both the text key and the email template, using their .true or .false
        /// variants.
        /// </summary>
        public void SetTeamprintPrivate(bool value, string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("SetTeamprintPrivate").Info(Job.JobId, "Rule --> SetTeamprintPrivate (" + value.ToString() + ")");
                    Job.TeamprintPrivate = value;
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        notificationMessage = string.Format(value ? Text.GetText("notification.rule.teamprint_private.true") : Text.GetText("notification.rule.teamprint_private.false"), Job.DocumentName);
                    }
                    else
                    {
                        // The rule variant adds the rule name as {1} after the document name.
                        notificationMessage = string.Format(value ? Text.GetText("notification.rule.teamprint_private.rule_name.true") : Text.GetText("notification.rule.teamprint_private.rule_name.false"), Job.DocumentName, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            Notification.SendEmailNotification(notification, value ? MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_teamprint_private_true : MailTemplate.MailTemplateHelper.EMailTemplateContext.template_rule_teamprint_private_false, job: Job, username: Job.UserName, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("SetTeamprintPrivate").Error(JobID, "Can't set teamprintPrivate for Job with ID '" + JobID + "' to '" + value.ToString() + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't set teamprintPrivate for Job with ID '" + JobID + "' to '" + value.ToString() + "' because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("SetTeamprintPrivate").Error(JobID, "Exception while setting teamprintPrivate for Job with ID '" + JobID + "' to '" + value.ToString() + "': " + e.Message);
                Logger.General("SetTeamprintPrivate").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while setting teamprintPrivate for Job with ID '" + JobID + "' to '" + value.ToString() + "': " + e.Message);
            }
        }

        public void SetPopupType(string value)
        {
            SetPopupType(value, string.Empty, false);
        }

        public void SetPopupType(string value, string ruleName)
        {
            SetPopupType(value, ruleName, false);
        }

        /// <summary>
        /// value is parsed into PopupType before the message is built. If parsing throws, the catch
        /// block logs it and no notification is made. The message shows value as passed in, not the
        /// parsed enum.
        /// </summary>
        public void SetPopupType(string value, string ruleName, bool doNotification)
        {
            try
            {
                IJob Job = DataBase.JobFactory.FindByJobId(JobID);
                if (Job != null)
                {
                    Logger.General("SetPopupType").Info(Job.JobId, "Rule --> SetPopupType");
                    Job.PopupType = ToolBox.Misc.EnumUtil.Parse<PopupType>(value);
                    string notificationMessage = string.Empty;
                    if (string.IsNullOrEmpty(ruleName))
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.popup_type"), Job.DocumentName, value);
                    }
                    else
                    {
                        notificationMessage = string.Format(Text.GetText("notification.rule.popup_type.rule_name"), Job.DocumentName, value, ruleName);
                    }
                    if (doNotification)
                    {
                        INotification notification = DataBase.NotificationFactory.Create(DataBase.UserFactory.FindByOID(Job.UserOid), Job.Client, Text.GetText("notification.message.head"), notificationMessage, false);
                        if (App.Config.UseEmailNotification)
                        {
                            // The email gets the raw popup type string and the template context
                            // Unknown.
                            Notification.SendEmailNotification(notification, MailTemplate.MailTemplateHelper.EMailTemplateContext.Unknown, job: Job, username: Job.UserName, popupType: value, ruleName: ruleName);
                        }
                    }
                }
                else
                {
                    Logger.General("SetPopupType").Error(JobID, "Can't set popupType for Job with ID '" + JobID + "' to '" + value + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't set popupType for Job with ID '" + JobID + "' to '" + value + "' because ID was not found in DataBase.");

                    return;
                }
            }
            catch (Exception e)
            {
                Logger.General("SetPopupType").Error(JobID, "Exception while setting popupType for Job with ID '" + JobID + "' to '" + value + "': " + e.Message);
                Logger.General("SetPopupType").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while setting popupType for Job with ID '" + JobID + "' to '" + value + "': " + e.Message);
            }
        }

        /// <summary>
        /// Returns true when the job's owner belongs to at least one of the given security groups.
        /// The owner is found by the job's user name, not by its OID as elsewhere in this class.
        /// Given ["Finance", "Print"] and an owner in ["Staff", "Finance"], the match is
        /// ["Finance"] and the result is true. An empty list, an unknown job or owner, or any
        /// exception gives false.
        /// </summary>
        public bool CheckSecurityGroups(IList<string> pyCheckGroups)
        {
            try
            {
                IJob job = DataBase.JobFactory.FindByJobId(JobID);
                if (job != null)
                {
                    IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(job.UserName, true);

                    if (user != null)
                    {
                        // A null list makes ToList throw, which ends in the catch block with a
                        // false result.
                        List<string> checkGroups = pyCheckGroups.ToList();
                        // Group names come from ActiveDirectoryGroups. Only each group's Name
                        // takes part in the comparison.
                        List<string> userGroups = new ActiveDirectoryGroups().GetSecurityGroupsForUser(user, false).Select(x => x.Name).ToList();
                        // Keeps the owner's groups that also appear in the check list, in the
                        // owner's order. List.Contains compares exact, case-sensitive strings, so
                        // "finance" would not match "Finance".
                        List<string> mergedGroups = userGroups.Where(item => checkGroups.Contains(item)).ToList();
                        if (mergedGroups.Count > 0)
                        {
                            // Both outcomes are logged as Info. The no-match line lists all of the
                            // owner's groups, so they can be compared with the rule's list.
                            Logger.General("CheckSecurityGroups").Info(JobID, "Rule --> Matching securityGroup for user '" + user.Name + "': " + String.Join(", ", mergedGroups));
                        }
                        else
                        {
                            Logger.General("CheckSecurityGroups").Info(JobID, "Rule --> No matching securityGroup for user '" + user.Name + "'. SecurityGroups of user: " + String.Join(", ", userGroups));
                        }

                        return mergedGroups.Count > 0;
                    }
                    else
                    {
                        // An owner name that is no longer known is logged as an error, and the
                        // method still returns false.
                        Logger.General("CheckSecurityGroups").Error(JobID, "Can't check security groups for Job with ID '" + JobID + " because user of Job was not found in DataBase.");

                        EventLogger.Error("event.rules.error",
                            "Can't check security groups for Job with ID '" + JobID + " because user of Job was not found in DataBase.");
                    }
                }
                else
                {
                    // No job for the ID: logged in both logs, and the result is false.
                    Logger.General("CheckSecurityGroups").Error(JobID, "Can't check security groups for Job with ID '" + JobID + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't check security groups for Job with ID '" + JobID + "' because ID was not found in DataBase.");
                }
            }
            catch (Exception e)
            {
                Logger.General("CheckSecurityGroups").Error(JobID, "Exception while checking securtiy groups for Job with ID '" + JobID + "': " + e.Message);
                Logger.General("CheckSecurityGroups").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while checking securtiy groups for Job with ID '" + JobID + "': " + e.Message);
            }
            // Reached on every failure path: unknown job, unknown owner, or a caught exception.
            return false;
        }

        /// <summary>
        /// Like CheckSecurityGroups, but against Entra ID groups from AzureAdAuthentication,
        /// compared by ObjectId rather than by name. The check list must therefore hold group
        /// object IDs. Display names are used only in the log.
        /// </summary>
        public bool CheckGroupsEntraId(IList<string> pyCheckGroups)
        {
            try
            {
                IJob job = DataBase.JobFactory.FindByJobId(JobID);
                if (job != null)
                {
                    IUser user = DataBase.UserFactory.FindByNameOrAliasOrUpn(job.UserName, true);

                    if (user != null)
                    {
                        List<String> checkGroups = pyCheckGroups.ToList();
                        // The groups are kept as objects so that a matching ID can later be mapped
                        // back to its display name.
                        List<AzureAdAuthentication.AzureAdGroup> userAzureAdGroups = AzureAdAuthentication.GetGroupsForUser(user, false);
                        List<String> userIDs = userAzureAdGroups.Select(x => x.ObjectId).ToList();
                        // Same exact string matching as in CheckSecurityGroups, applied to object
                        // IDs.
                        List<String> mergedGroups = userIDs.Where(item => checkGroups.Contains(item)).ToList();
                        if (mergedGroups.Count > 0)
                        {
                            // Only the first matching group's display name is logged, even when
                            // several match. First finds it because mergedGroups holds IDs taken
                            // from this same group list.
                            AzureAdAuthentication.AzureAdGroup g = userAzureAdGroups.Where(x => x.ObjectId == mergedGroups.First()).ToList().First();
                            Logger.General("CheckGroupsEntraId").Info(JobID, "Rule --> Matching Entra ID group for user '" + user.Name + "': " + g.DisplayName);
                        }
                        else
                        {
                            // Unlike the security group check, the no-match line does not list the
                            // owner's groups.
                            Logger.General("CheckGroupsEntraId").Info(JobID, "Rule --> No matching Entra ID group for user '" + user.Name + "'");
                        }

                        // The result depends only on whether any ID matched; the logged display
                        // name has no effect on it.
                        return mergedGroups.Count > 0;
                    }
                    else
                    {
                        Logger.General("CheckGroupsEntraId").Error(JobID, "Can't check Entra ID groups for Job with ID '" + JobID + " because user of Job was not found in DataBase.");

                        EventLogger.Error("event.rules.error",
                            "Can't check Entra ID groups for Job with ID '" + JobID + " because user of Job was not found in DataBase.");
                    }
                }
                else
                {
                    Logger.General("CheckGroupsEntraId").Error(JobID, "Can't check Entra ID groups for Job with ID '" + JobID + "' because ID was not found in DataBase.");

                    EventLogger.Error("event.rules.error",
                        "Can't check Entra ID groups for Job with ID '" + JobID + "' because ID was not found in DataBase.");
                }
            }
            catch (Exception e)
            {
                Logger.General("CheckGroupsEntraId").Error(JobID, "Exception while checking Entra ID groups for Job with ID '" + JobID + "': " + e.Message);
                Logger.General("CheckGroupsEntraId").Error(JobID, e);

                EventLogger.Error("event.rules.error",
                    "Exception while checking Entra ID groups for Job with ID '" + JobID + "': " + e.Message);
            }
            // Same fallback as CheckSecurityGroups: any failure path returns false.
            return false;
        }
    }
}
