/*
 * Zeroes the internal budget of sessions that have been idle longer than the configured timeout.
 * For each session the factory returns, it looks up the device and user, takes an idle reference
 * time and compares it with the current local time. A session whose device or user is not found is
 * left alone. An exception on one session is swallowed so the loop moves on to the next.
 */
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class EbxSessionTimeoutTask : IScheduleTask
    {
        #region IScheduleTask Members

        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            long TIMEOUT_MS = Config.EbxSessionTimeout;

            List<IEbxSession> ebxs = DataBase.EbxSessionFactory.GetNoHpSessionsWithReservedBudgetInternal();

            foreach (IEbxSession ebx in ebxs)
            {
                try
                {
                    IDevice dev = DataBase.DeviceFactory.FindByOID(ebx.DeviceId);
                    IUser user = DataBase.UserFactory.FindByOID(ebx.UserId);
                    // Starts from the login time. The loop below replaces it with the Created time
                    // of the last unfinished workflow enumerated, which is not necessarily the
                    // maximum.
                    System.DateTime lastPrint = ebx.LoginTime;
                    if (user != null && dev != null)
                    {
                        foreach (IEbxWorkflow wf in DataBase.EbxWorkflowFactory.GetAllNotCompleted(dev, user))
                        {
                            lastPrint = wf.Created;
                        }
                        // Example: login at 10:00 with no open workflows and a timeout of 600000
                        // ms zeroes the budget on any run at or after 10:10.
                        if (lastPrint.AddMilliseconds(TIMEOUT_MS) <= System.DateTime.Now)
                        {
                            ebx.BudgetInternal = 0;
                            Logger.General().Info(dev.UniqueIdentifier, "Set budget to 0 for ebxSession for user '" + user.Name + "' because timeout reached.");
                        }
                    }
                }
                catch (System.Exception)
                { }
            }

        }

        public void UpdateAfterExecute(ITask task)
        {
        }

        #endregion IScheduleTask Members
    }
}
