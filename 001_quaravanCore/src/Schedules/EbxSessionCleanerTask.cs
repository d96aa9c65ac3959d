/*
 * Removes stale Ebx sessions with two database calls. The first clears sessions with a zero
 * internal budget, as selected by the session factory. The second deletes sessions older than the
 * configured lifetime in hours. Each count is logged, and any exception goes to the system log.
 */
using System;

using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class EbxSessionCleanerTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try {
                Logger.System().Info("Clear unused Ebx sessions:");

                long deleted = DataBase.EbxSessionFactory.ClearNoHpSessionsWithBudgetInternalZero();
                long deleted2 = DataBase.EbxSessionFactory.DeleteNoHpSessionsOlderThan(Config.EbxSessionLifetimeHours);

                Logger.System().Info("   {0} Ebx sessions with zero budget deleted", deleted);
                Logger.System().Info("   {0} Ebx sessions older than {1} Hours deleted", deleted2, Config.EbxSessionLifetimeHours);
            }
            catch (Exception e) {
                Logger.System().Error(e);
            }
        }

        public void UpdateAfterExecute(DB.ITask task) {}
    }
}
