/*
 * Deletes print jobs that were printed longer ago than PrintedJobsTimeout, measured in
 * milliseconds from the print start time. A timeout of zero or less disables the task. For each
 * such job whose device is known, a general log entry and a warning event are written before
 * deletion. Jobs whose device is no longer found are deleted without that logging.
 */
using System;
using System.Linq;

using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.Core.Misc;
using quaravan.Core.App;

using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class PrintJobCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                long printedJobsTimeout = Config.PrintedJobsTimeout;
                if (printedJobsTimeout > 0L)
                {
                    Logger.System().Info("Removing now old printed print jobs from database.");
                    foreach (IJob job in DataBase.JobFactory.GetAll())
                    {
                        // Example: with a timeout of 86400000 ms, a job with a StartTime of 08:00
                        // becomes eligible just after 08:00 the next day. Jobs in any other
                        // status, or without print data, are kept.
                        if (job.PrintOrNull != null && job.PrintOrNull.Status == PrintJobStatus.Printed &&
                            (DateTime.Now - job.PrintOrNull.StartTime).TotalMilliseconds > printedJobsTimeout)
                        {
                            IDevice iDevice = DataBase.DeviceFactory.FindByOID(job.PrintOrNull.DeviceID);
                            if (iDevice != null)
                            {
                                Logger.General().Error(iDevice.UniqueIdentifier,
                                    $"Deleting now old printed job. JobId={job.JobId} userName={job.PrintOrNull.PrintUserName} color={job.Color} duplex={job.Duplex} format={job.Format} pages={job.Pages} name={job.DocumentName}");
                                // The event reports the timeout in whole hours using integer
                                // division, so 90000000 ms is reported as 25.
                                EventLogger.Warning("event.printing.print_job_cleaner",
                                    (printedJobsTimeout / 3600000L).ToString() ?? "", iDevice.UniqueIdentifier, job.JobId,
                                    job.PrintOrNull.PrintUserName, job.Color.ToString(), job.Duplex.ToString(),
                                    job.Format.ToString(), job.Pages.ToString(), job.DocumentName);
                            }

                            DataBase.JobFactory.Delete(job);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.System().Error(e);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
