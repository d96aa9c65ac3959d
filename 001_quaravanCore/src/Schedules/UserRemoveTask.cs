/*
 * Deletes users whose RemoveOn time has passed, one at a time. Multi-user copies and
 * Chrome-created users whose auto-delete-with-jobs setting is off are skipped while they still
 * have jobs, and a later run tries them again. Every other expired user is deleted whether or not
 * they have jobs.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.App;
using System.Linq;

namespace quaravan.Core.Schedules
{
    sealed class UserRemoveTask : IScheduleTask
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
                foreach (IUser user in UserFactory.GetAllRemoveOn())
                {
                    if ((user.RemoveOn <= DateTime.Now))
                    {
                        // && binds tighter than ||, so the first clause is a multi-user copy with
                        // its setting off. The other two clauses apply only to non-copies with the
                        // matching Chrome creator type.
                        if (user.IsMultiUserCopy && !Config.ChromeMultiUsersAutoDeleteWithJobs ||
                            (!user.IsMultiUserCopy && user.CreatorType == UserCreatorType.CHROME_INTERNAL && !Config.ChromeUserAutoCreationAutoDeleteWithJobs) ||
                            (!user.IsMultiUserCopy && user.CreatorType == UserCreatorType.CHROME_EXTERNAL && !Config.ChromeUserAutoCreationExternAutoDeleteWithJobs))
                        {
                            // Any returned job postpones deletion, and continue leaves the user
                            // for the next run.
                            if (JobFactory.FindAllForUser(user,0,1).Any())
                            {
                                Logger.System().Info(String.Format("Removing user {0} will delay because they have jobs. Was created by {1} (Is Multi-User: {2})", user.Name, user.CreatorType, user.IsMultiUserCopy));
                                continue;
                            }
                        }
                        Logger.System().Info("Removing user " + user.Name + " because expired. Was created by " + user.CreatorType);
                        UserFactory.Delete(new List<OID> { user.Oid }, this.GetType().Name);
                    }
                }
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
