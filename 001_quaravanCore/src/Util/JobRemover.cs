/*
 * Removes print jobs from the system, writes an eco accounting record for each job whose user can
 * be resolved, and sends delete commands to the places that hold the job data. Jobs made by the
 * client service go to ClientServer in one call. All other jobs are grouped by the PrinterManager
 * endpoint of their queue's monitor, and each endpoint gets a single delete command. The public
 * methods differ only in the source string passed on for logging. Database rows are deleted last,
 * for every job collected along the way.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.Client;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.Core.PrinterManager;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Util
{
    internal sealed class JobRemover
    {
        /// <summary>
        /// The order is client jobs, then remote jobs, then one PrinterManager call per endpoint,
        /// then a single database delete of jobsToDelete. Only jobs added to jobsToDelete lose
        /// their database row.
        /// </summary>
        private void DeleteJobs(string sourceForLog, List<IJob> jobs, EcoReason ecoReason)
        {
            Map<string, List<string>> jobMap = new Map<string, List<string>>();
            List<IJob> jobsToDelete = new List<IJob>();
            List<IJob> jobsToDeleteRemote = new List<IJob>();
            List<IJob> jobsToDeleteClient = new List<IJob>();
            string clientserial = string.Empty;

            foreach (IJob job in jobs)
            {
                if (job.Creator == CreatorType.CLIENT_SERVICE)
                    jobsToDeleteClient.Add(job);
                else
                    jobsToDeleteRemote.Add(job);
            }

            if (jobsToDeleteClient.Count > 0)
            {
                // A non-empty return value is treated as an error text and raised as a
                // client_service event. The jobs are still deleted and accounted afterwards.
                clientserial = ClientServer.DeleteJobsFromClient(jobsToDeleteClient);
                if (!string.IsNullOrEmpty(clientserial))
                    EventLogger.Error("client_service.error", new string[] { clientserial });

                // Client jobs are queued for database deletion whether or not the client call
                // reported an error.
                jobsToDelete.AddRange(jobsToDeleteClient);
                foreach (IJob job in jobsToDeleteClient)
                {
                    IUser user;

                    // When the job has a print object, the record is charged to that print's user
                    // rather than to the job's owner. A job whose user can't be found gets no
                    // record but is still deleted.
                    if (job.PrintOrNull != null)
                        user = DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid);
                    else
                        user = DataBase.UserFactory.FindByOID(job.UserOid);

                    if (user != null)
                    {
                        RecordData recordData = new RecordData();
                        recordData = (new Accounting(user)).CreateRecordDataForEco(job, DataBase.QueueFactory.FindByOID(job.QueueId), ecoReason);
                        // The record data is built from the copy user first. Only the account that
                        // owns the record moves to the template, and only when the copy has a
                        // template, the config flag is set and the template exists.
                        if (user.IsMultiUserCopy && user.MultiUserTemplate != null && Config.ChromeMultiUsersAccountAsTemplate)
                        {
                            IUser multiUserTemplate = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);
                            if (multiUserTemplate != null)
                            {
                                Logger.System().Info("MultiUser accounting will be changed from user " + user.Name + " to template " + multiUserTemplate.Name);
                                user = multiUserTemplate;
                            }
                        }

                        DataBase.RecordFactory.Create(user, recordData, RecordType.Eco);
                    }
                }
            }

            foreach (IJob job in jobsToDeleteRemote)
            {
                IQueue queue = DataBase.QueueFactory.FindByOID(job.QueueId);
                if (queue != null)
                {
                    IMonitor monitor = DataBase.MonitorFactory.FindByOID(queue.MonitorID);
                    if (monitor != null)
                    {
                        // A job is queued for database deletion only when both its queue and its
                        // monitor are found. With no queue or no monitor, the job's row stays in
                        // the database.
                        if (jobMap.ContainsKey(monitor.IpAddress + "\u0004" + monitor.Port))
                        {
                            jobMap[monitor.IpAddress + "\u0004" + monitor.Port].Add(job.JobId);
                            jobsToDelete.Add(job);
                        }
                        else
                        {
                            List<string> jobList = new List<string>();
                            jobList.Add(job.JobId);
                            jobsToDelete.Add(job);

                            jobMap.Add(monitor.IpAddress + "\u0004" + monitor.Port, jobList);
                        }
                    }

                    // Accounting runs whenever the queue exists, even if no monitor was found and
                    // the job is kept.
                    IUser user;
                    if (job.PrintOrNull != null)
                        user = DataBase.UserFactory.FindByOID(job.PrintOrNull.PrintUserOid);
                    else
                        user = DataBase.UserFactory.FindByOID(job.UserOid);
                    if (user != null)
                    {
                        RecordData recordData = new RecordData();
                        recordData = (new Accounting(user)).CreateRecordDataForEco(job, queue, ecoReason);
                        IRecord record;

                        if (user.IsMultiUserCopy && user.MultiUserTemplate != null && Config.ChromeMultiUsersAccountAsTemplate)
                        {
                            IUser multiUserTemplate = DataBase.UserFactory.FindByOID(user.MultiUserTemplate);
                            if (multiUserTemplate != null)
                            {
                                Logger.System().Info("MultiUser accounting will be changed from user " + user.Name + " to template " + multiUserTemplate.Name);
                                user = multiUserTemplate;
                            }
                        }

                        record = DataBase.RecordFactory.Create(user, recordData, RecordType.Eco);
                        // In cloud mode a non-zero job size is copied onto the new record; a size
                        // of 0 leaves the record unchanged.
                        if (Config.CloudMode && job.Size != 0)
                            record.UploadJobSize = job.Size;
                    }
                }
                else
                    Logger.General().Error(sourceForLog, "Can't find queue for job {0}", new object[] { job.JobId });
            }

            foreach (KeyValuePair<string, List<string>> pair in jobMap)
            {
                string server = string.Empty;
                int port = 0;
                try
                {
                    string address = pair.Key;
                    List<string> jobIds = pair.Value;

                    // Splits the key back into host and port, so "hostA", separator, "8080"
                    // becomes server hostA and port 8080.
                    string[] array = address.Split('\u0004');
                    server = array[0];
                    port = int.Parse(array[1]);

                    PrinterManagerConnector printerManager = new PrinterManagerConnector(server, port);
                    Logger.General().Info(sourceForLog, "Sending deleteJobs command with " + jobIds.Count + " printJobs to PrinterManager " + server + ":" + port);
                    printerManager.DeleteJobs(jobIds);
                }
                catch (Exception ex)
                {
                    // A failure at one endpoint is logged and raised as an event, and the loop
                    // moves on to the next endpoint. The database delete below still runs for
                    // those jobs.
                    Logger.System().Error("Error while deleting jobs from PrinterManager " + server + ":" + port + ". Error: " + ex);
                    EventLogger.Error("event.jobremover.error", server + ":" + port, ex.Message);
                }
            }

            DataBase.JobFactory.Delete(jobsToDelete);
        }

        /// <summary>
        /// Passes an empty log source. When no reason is given, ecoReason defaults to
        /// EcoReason.Empty.
        /// </summary>
        public void DeleteJobsNoSourceLog(List<IJob> jobs, EcoReason ecoReason = EcoReason.Empty)
        {
            DeleteJobs(string.Empty, jobs, ecoReason);
        }

        public void DeleteJobs(IDevice device, List<IJob> jobs, EcoReason ecoReason)
        {
            DeleteJobs(device.UniqueIdentifier, jobs, ecoReason);
        }

        public void DeleteJobsMobileService(List<IJob> jobs, EcoReason ecoReason)
        {
            DeleteJobs("mobile", jobs, ecoReason);
        }

        public void DeleteJobsUserportal(List<IJob> jobs, EcoReason ecoReason)
        {
            DeleteJobs("userportal", jobs, ecoReason);
        }
    }
}
