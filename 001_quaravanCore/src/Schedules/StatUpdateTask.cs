/*
 * Scheduled task that asks StatFactory to recompute job size sums; it ignores its arguments and
 * logs any exception instead of passing it back to the scheduler.
 */
using System;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    sealed class StatUpdateTask : IScheduleTask
    {
        public string TaskName
        {
            get;
            set;
        }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                StatFactory.UpdateJobSizeSums();
            }
            catch (Exception ex)
            {
                Logger.System().Error(ex);
            }
        }
        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
