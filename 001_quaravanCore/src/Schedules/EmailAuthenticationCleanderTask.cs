/*
 * Cleans up expired email authentication entries. For each user, only the first entry whose expiry
 * lies before now is handled. A user marked ReadyToRemove is queued for deletion; otherwise that
 * entry's email is removed from the user. All queued users are deleted together in one call after
 * the scan.
 */
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.ToolBox.Logger;

namespace quaravan.Core.Schedules
{
    class EmailAuthenticationCleanderTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> a, bool taskManuallyExecuted)
        {
            try
            {
                var allUserOids = DataBase.UserFactory.GetAllOids();
                List<OID> deleteUsersOids = new List<OID>();
                IUser user = null;

                foreach (OID userOid in allUserOids)
                {
                    user = DataBase.UserFactory.FindByOID(userOid) as IUser;
                    if (user != null)
                    {
                        // The break after handling an entry stops the loop over the collection
                        // that was just changed. Further expired entries of the same user wait for
                        // a later run.
                        foreach (IAuthentificationData dat in user.AuthenticationData)
                        {
                            if (dat.Expire < DateTime.Now)
                            {
                                if (user.ReadyToRemove)
                                {
                                    deleteUsersOids.Add(user.Oid);
                                    break;
                                }
                                else
                                {
                                    user.RemoveEmailForAuthentification(dat.Email);
                                    break;
                                }
                            }
                        }
                    }
                }
                DataBase.UserFactory.Delete(deleteUsersOids, "UserFactory");
            }
            catch (Exception exc)
            {
                Logger.System().Error(exc);
            }
        }

        public void UpdateAfterExecute(ITask task) { }
    }
}
