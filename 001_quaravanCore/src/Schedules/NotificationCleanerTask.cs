/*
 * Deletes stored notifications older than the configured number of hours; a setting of zero or
 * less turns the cleanup off, and any database error is logged instead of thrown.
 */
using System;

using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.App;

using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class NotificationCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                if (Config.DeleteNotificationsAfterHours > 0)
                {
                    DataBase.NotificationFactory.DeleteNotificationsAfterHours(Config.DeleteNotificationsAfterHours);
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
