/*
 * Passes the configured hour count to the event log factory to delete events. A value of zero or
 * below skips cleaning, so 48 applies a 48-hour limit while 0 keeps everything. Errors go to the
 * system log.
 */
using System;

using quaravan.Core.DB;
using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class EventLogCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                var deleteEventLogsAfterHours = Config.DeleteEventLogsAfterHours;
                if (deleteEventLogsAfterHours > 0)
                {
                    DataBase.EventLogFactory.DeleteEventsAfterHours(deleteEventLogsAfterHours);
                }
            }
            catch (Exception e) { 
                Logger.System().Error(e);
            }
        }

        public void UpdateAfterExecute(DB.ITask task) {}
    }
}
