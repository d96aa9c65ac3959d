/*
 * Changes user balances on a schedule by setting, adding or subtracting a fixed amount, then
 * writes one activity record per changed user. Execute reads the action, the value and the target
 * selection from the task arguments. It calls ChangeBalance once for all users, or once for the
 * listed users and once per listed department. The feature runs only in the pro edition or for one
 * specific product; otherwise it just logs an error.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.App;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Logger;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class BalanceTask : IScheduleTask
    {
        /// <summary>
        /// Recorded as the actor on each balance change and in the activity description.
        /// </summary>
        static readonly string ExecUser = "Scheduler";

        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                if (Installation.ProVersion || Application.CSProduct == CSProduct.MOPS)
                {
                    // The action string must parse to an ActivityType. value defaults to 0 and
                    // allusers to false when missing, and a parse or cast failure ends in the
                    // catch below.
                    var action = EnumUtil.Parse<ActivityType>(args.GetStringValue("action"));
                    var value = (int)args.Get("value", 0);

                    if ((bool)args.Get("allusers", false))
                    {
                        Logger.System().Info("'{0}': change balance for all users", TaskName);
                        var ouidList = DataBase.UserFactory.GetAllOids();
                        ChangeBalance(ouidList, action, value);
                    }
                    else
                    {
                        // Listed users and department members are changed in separate calls. A
                        // user who is both listed and in a listed department is changed twice: an
                        // add of 5 gives +10.
                        var ouidList = Tools.ToOidList(args.GetStringValue("users"));
                        if (ouidList.Count > 0)
                        {
                            Logger.System().Info("'{0}': change balance for {1} users", TaskName, ouidList.Count);
                            ChangeBalance(ouidList, action, value);
                        }

                        foreach (OID departmentOid in Tools.ToOidList(args.GetStringValue("departments")))
                        {
                            // A department OID that no longer resolves is skipped without a log
                            // entry.
                            var department = DataBase.DepartmentFactory.FindByOID(departmentOid);
                            if (department != null)
                            {
                                Logger.System().Info("'{0}': change balance for all users in department '{1}'", TaskName, department.Name);
                                ouidList = DataBase.UserFactory.GetAllOidsForDepartment(department.Oid);
                                ChangeBalance(ouidList, action, value);
                            }
                        }
                    }
                }
                else
                {
                    Logger.System().Error("'{0}': Balance scheduler is a PRO feature", TaskName);
                }
            }
            catch (Exception exc)
            {
                Logger.System().Error(exc);
            }
        }

        private void ChangeBalance(List<OID> userOids, ActivityType action, int value)
        {
            // Old balances are kept in the same order as userOids, so the running index below
            // pairs each user with their own earlier balance. A user that is not found yields the
            // default value.
            var oldBalances = userOids.ConvertAll(oid =>
            {
                var oldUser = DataBase.UserFactory.FindByOID(oid);
                return oldUser != null ? oldUser.Balance.Value : default;
            });
            var index = 0;
            // Any other action leaves balances untouched, while the loop below still writes
            // activity records.
            switch (action)
            {
                case ActivityType.SetBalance: DataBase.UserFactory.MultipleSetBalance(ExecUser, userOids, value); break;
                case ActivityType.AddBalance: DataBase.UserFactory.MultipleAddBalance(ExecUser, userOids, value); break;
                case ActivityType.ReduceBalance: DataBase.UserFactory.MultipleReduceBalance(ExecUser, userOids, value); break;
            }

            foreach (OID userOid in userOids)
            {
                var user = DataBase.UserFactory.FindByOID(userOid);
                // The old balance is read before the bulk update, the new one after it. An OID that no
                // longer resolves throws here and stops the records for the remaining users.
                DataBase.ActivityFactory.Create(action, user, value, user.Balance.Value, oldBalances[index++], ExecUser + " - " + TaskName);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
