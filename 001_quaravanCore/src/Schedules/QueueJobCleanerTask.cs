/*
 * Deletes jobs from virtual queues once they are older than the queue's DeleteJobsAfterHours,
 * using JobRemover with the deleted-by-policy reason. Queues with a setting of zero or less are
 * skipped.
 */
using System;
using System.Collections.Generic;

using quaravan.Core.Log;
using quaravan.Core.DB;
using quaravan.Core.Util;

using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class QueueJobCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                foreach (IQueue queue in DataBase.QueueFactory.GetAllVirtualForJobCleaner())
                {
                    if (queue.DeleteJobsAfterHours > 0)
                    {
                        List<IJob> allForQueue = DataBase.JobFactory.GetAllForQueue(queue);
                        List<IJob> allToDelete = allForQueue.FindAll((IJob job) =>
                        {
                            // Age is counted from Created: with a 24-hour setting, a job created
                            // at 10:00 is removed from 10:00 the next day onward. A single
                            // exception stops processing of all remaining queues for this run.
                            return job.Created.AddHours(queue.DeleteJobsAfterHours) <= DateTime.Now;
                        });
                        if (allToDelete.Count > 0)
                        {
                            new JobRemover().DeleteJobsNoSourceLog(allToDelete, EcoReason.DeletedByPolicy);
                            Logger.System().Info("{0} jobs deleted for virtual queue '{1}'", allToDelete.Count, queue.Name);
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
