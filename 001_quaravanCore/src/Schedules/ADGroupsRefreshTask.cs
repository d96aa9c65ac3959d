/*
 * Scheduled task that logs a notice and rebuilds the cached Active Directory group list. Any
 * exception is written to the system log instead of reaching the scheduler.
 */
using System;

using quaravan.Core.App.SecurityGroups;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class ADGroupsRefreshTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try {
                Logger.System().Info("Refresh the cache of ActiveDirectory groups");
                new ActiveDirectoryGroups().RefreshCache();
            }
            catch (Exception e) {
                Logger.System().Error(e);
            }
        }

        /// <summary>
        /// Nothing on the task record needs updating after a run.
        /// </summary>
        public void UpdateAfterExecute(DB.ITask task) {}
    }
}
