/*
 * Cancels stuck single-print jobs. For every device and user pair that has EwbSinglePrint jobs, it
 * picks at most one job whose LastOk time is too old, resets single-print mode for that pair and
 * deletes that job. SinglePrintTimeout, in milliseconds, applies to jobs in Error status, and
 * SinglePrintTimeout2 applies to jobs in any status. A SinglePrintTimeout of 0 turns the task off,
 * and SinglePrintTimeoutExtraLogging adds per-job log lines.
 */
using System;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.Util;
using quaravan.Core.App;
using System.Collections.Generic;

namespace quaravan.Core.Schedules
{
    sealed class SinglePrintCleanerTask : IScheduleTask
    {
        public string TaskName
        {
            get;
            set;
        }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                bool extra = Config.SinglePrintTimeoutExtraLogging;
                // Only SinglePrintTimeout is checked here; SinglePrintTimeout2 plays no part in
                // turning the task off.
                if (Config.SinglePrintTimeout == 0)
                {
                    if (extra)
                    {
                        Logger.System().Info("Config.SinglePrintTimeout == 0. Cancel.");
                    }
                    return;
                }

                // EwbSinglePrint
                Dictionary<Tuple<string, string>, List<IJob>> userJobMap = JobFactory.GetAllEwbSinglePrintJobs();
                if (extra)
                {
                    if (userJobMap.Count == 0)
                    {
                        Logger.System().Info("Found no SinglePrintJobs");
                    }
                }

                // Item1 of each key is parsed as the device OID and Item2 as the user OID.
                foreach (Tuple<string, string> oidTuple in userJobMap.Keys)
                {
                    IDevice device = DeviceFactory.FindByOID(Oid.Parse(oidTuple.Item1));
                    IUser user = UserFactory.FindByOID(Oid.Parse(oidTuple.Item2));
                    List<IJob> jobList = userJobMap[oidTuple];
                    if (extra)
                    {
                        Logger.System().Info("Found " + jobList.Count + " jobs for user " + user.Name + " for device " + device.UniqueIdentifier);
                    }

                    IJob jobToCancel = null;

                    foreach (IJob job in jobList)
                    {
                        if (extra)
                        {
                            if (job.PrintOrNull == null)
                            {
                                Logger.System().Info( "jobId=" + job.JobId + " PrintOrNull == null user=" + user.Name);
                            }
                            else
                            {
                                Logger.System().Info("jobId=" + job.JobId + " lastOk=" + job.PrintOrNull.LastOk + " status=" + job.PrintOrNull.Status + " user=" + user.Name);
                            }
                        }

                        // Neither test ever picks a job with no print record or with a LastOk of
                        // DateTime.MinValue. Example: LastOk 10:00:00 with SinglePrintTimeout
                        // 60000 makes an Error job eligible from 10:01:00.
                        if (job.PrintOrNull != null && job.PrintOrNull.LastOk != DateTime.MinValue && job.PrintOrNull.Status == PrintJobStatus.Error)
                        {
                            if (job.PrintOrNull.LastOk.AddMilliseconds(Config.SinglePrintTimeout) <= DateTime.Now)
                            {
                                if (extra)
                                {
                                    Logger.System().Error("Found job to cancel (SinglePrintTimeout=" + Config.SinglePrintTimeout + ") " + job.JobId + " user=" + user.Name);
                                }

                                jobToCancel = job;
                                break;
                            }
                        }

                        // This second test ignores status, so with a SinglePrintTimeout2 of 0 any
                        // job with a LastOk qualifies at once. The first match in list order wins.
                        if (job.PrintOrNull != null && job.PrintOrNull.LastOk != DateTime.MinValue)
                        {
                            if (job.PrintOrNull.LastOk.AddMilliseconds(Config.SinglePrintTimeout2) <= DateTime.Now)
                            {
                                if (extra)
                                {
                                    Logger.System().Error("Found job to cancel (SinglePrintTimeout2=" + Config.SinglePrintTimeout2 + ") " + job.JobId + " user=" + user.Name);
                                }

                                jobToCancel = job;
                                break;
                            }
                        }
                    }

                    // Single-print mode is reset first, passing this class's name, and then only
                    // the chosen job is removed with reason DeletedByPolicy.
                    if (jobToCancel != null)
                    {
                        Logger.General().Error(device.UniqueIdentifier, "User: " + user.Name + ".  Will reset EwbSinglePrint now. Running job (JobID: " + jobToCancel.JobId + ", Name: " + jobToCancel.DocumentName + ") will be deleted.");
                        JobFactory.ResetEwbSinglePrint(device, user, this.GetType().Name);
                        new JobRemover().DeleteJobs(device, new List<IJob> { jobToCancel }, EcoReason.DeletedByPolicy);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the run for all remaining pairs and is only logged.
                Logger.System().Error(ex);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
