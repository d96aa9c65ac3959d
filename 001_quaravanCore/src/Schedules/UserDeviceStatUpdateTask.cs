/*
 * Scheduled task that asks UserDeviceStatFactory to update the monthly per-user device statistics;
 * it ignores its arguments and logs any exception instead of returning it to the scheduler.
 */
using System;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    sealed class UserDeviceStatUpdateTask : IScheduleTask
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
                UserDeviceStatFactory.UpdateMonthlyUserDeviceStat();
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
