/*
 * Removes a domain or an HP device, or strips the references that devices, users, queues and
 * departments leave in other records, by calling the DataBase factories in a fixed order per
 * method. DeleteDomain and DeleteHpDevice delete the record itself last, after its dependents.
 * DeleteDevices, DeleteUsers, DeleteQueues and DeleteDepartments only clean permissions, rules,
 * tasks, teamprints, queue-device relations and configuration, leaving the records to the caller.
 * Whenever rules are edited and Config.RulesWizardUsage is on, the rule script is regenerated
 * right after. Task args hold oid lists as comma-joined strings, which private helpers filter.
 */
using System.Collections.Generic;
using System.Linq;

namespace quaravan.Core.App
{
    internal static class Remover
    {
        /// <summary>
        /// Users of the domain go through UserFactory.Delete directly, so the job, permission and
        /// teamprint cleanup of DeleteUsers is not run here. The domain record is deleted only at
        /// the end, after every step that still matches by domain.Oid.
        /// </summary>
        public static void DeleteDomain(string execUser, DB.IDomain domain)
        {
            // delete domain associated users
            List<DB.OID> userOids = DB.DataBase.UserFactory.GetAllOidsForDomain(domain.Oid);
            DB.DataBase.UserFactory.Delete(userOids, execUser);

            DeleteSecurityGroupsFromPermission(execUser, domain);

            DeleteDomainFromTask(domain);

            DeleteEntraIdGroupsFromPermissons(execUser, domain);
            DeleteEntraIdGroupsFromRules(execUser, domain);

            //refresh python script
            if (Config.RulesWizardUsage)
            {
                Rules.PythonScript.GenerateScript();
            }
            Config.DomainOfLoginNamesDoInitialize();

            DB.DataBase.DomainFactory.Delete(domain.Oid);
        }

        /// <summary>
        /// An uninstall error is logged against the device address and swallowed, so sessions,
        /// permissions and the device record are still removed when the uninstall fails.
        /// </summary>
        public static void DeleteHpDevice(string execUser, DB.IDevice device)
        {
            // uninstall
            try
            {
                new Hp.HpConnector(device).Uninstall();
            }
            catch (System.Exception ex)
            {
                Log.Logger.General().Error(device.IpAddress, "Error while uninstall. Exception=" + ex);
            }

            // delete HP device associated sessions
            foreach (DB.IEbxSession ebxSession in DB.DataBase.EbxSessionFactory.GetSessionsForDevice(device))
            {
                // Each session found for the device is deleted by its own oid.
                DB.DataBase.EbxSessionFactory.Delete(ebxSession.Oid);
            }

            // del permissions belonging to this hp device
            DB.DataBase.PermissionFactory.DeleteAllForHp(execUser, device);

            // finally, remove the hp device
            DB.DataBase.DeviceFactory.Delete(new List<DB.OID> { device.Oid });
        }

        /// <summary>
        /// Only removes each device from all queue-device relations; device records themselves are
        /// not deleted here.
        /// </summary>
        public static void DeleteDevices(List<DB.OID> devicesOids)
        {
            foreach (DB.OID deviceOid in devicesOids)
            {
                DB.DataBase.InstantPrintFactory.RemoveDeviceFromAllQueueDeviceRelations(deviceOid);
            }
        }

        /// <summary>
        /// Strips references to the given users; the user records are not deleted here. Jobs go
        /// first, marked DeletedByPolicy and without a source log entry.
        /// </summary>
        public static void DeleteUsers(string execUser,List<DB.OID> userOids)
        {
            //delete associated jobs
            List<DB.IJob> jobs = DB.DataBase.JobFactory.GetAllForUsers(userOids);
            new Util.JobRemover().DeleteJobsNoSourceLog(jobs, ToolBox.Misc.EcoReason.DeletedByPolicy);

            //delete user permissions
            DB.DataBase.PermissionFactory.DeleteAllForUsers(execUser, userOids);

            // delete mail print user ids
            DB.DataBase.MailPrintFactory.DeleteUserIds(userOids);

            //delete users from teamprints
            DB.IUser user = null;
            // Scans every user to find teamprints that reference a deleted user, so cost grows
            // with the total user count; oids whose user no longer loads are skipped.
            foreach (DB.OID oid in DB.DataBase.UserFactory.GetAllOids())
            {
                user = DB.DataBase.UserFactory.FindByOID(oid);
                if (user == null)
                {
                    continue;
                }

                // RemoveUsers is called only when there is an overlap, so unaffected teamprints
                // are left untouched.
                if (user.Teamprint.Users.Any(x => userOids.Contains(x)))
                {
                    user.Teamprint.RemoveUsers(userOids);
                }
            }

            // delete users from rules (action)
            DB.DataBase.RuleFactory.DeleteUserIdsAction(userOids);
            DB.DataBase.RuleFactory.DeleteUserIdsApplier(userOids);
            // Regenerated after both rule edits so the script no longer references the removed
            // users.
            if (Config.RulesWizardUsage)
            {
                Rules.PythonScript.GenerateScript();
            }

            // BalanceTask and QuotaTask tasks keep user oids as comma-joined strings in their
            // args.
            DeleteUsersFromTask(userOids);

            // Instant-print and multi-user relations are cleared per user last, after tasks are
            // updated.
            foreach(DB.OID userOid in userOids)
            {
                DB.DataBase.InstantPrintFactory.RemoveAllQueueDeviceRelationForUser(userOid);
                DB.DataBase.UserFactory.RemoveAllMultiUserRelations(userOid);
            }
        }

        /// <summary>
        /// The queue records themselves are not deleted here; only their ids are stripped from
        /// other records, relations and the IPP installer driver map.
        /// </summary>
        public static void DeleteQueues(List<DB.OID> queueOids)
        {
            // delete print queue (capture queues / groups) ids in devices
            DB.DataBase.DeviceFactory.DeleteQueuesIds(queueOids);

            // delete queue ids in mail print
            DB.DataBase.MailPrintFactory.DeleteQueueIds(queueOids);

            // delete queue ids in mobile release
            DB.DataBase.MobileReleaseFactory.DeleteQueueIds(queueOids);

            // delete queue ids in netcards
            DB.DataBase.NetcardFactory.DeleteQueueIds(queueOids);

            // delete queue ids in rules
            DB.DataBase.RuleFactory.DeleteQueueIdsAction(queueOids);
            DB.DataBase.RuleFactory.DeleteQueueIdsApplier(queueOids);
            if (Config.RulesWizardUsage)
            {
                Rules.PythonScript.GenerateScript();
            }

            // delete queue ids from client settings
            DB.DataBase.ClientSettingFactory.DeleteQueueIds(queueOids);

            foreach(DB.OID queueOid in queueOids)
            {
                DB.DataBase.InstantPrintFactory.RemoveQueueFromAllQueueDeviceRelations(queueOid);
            }

            //Delete Queue-PrinterDriver Mappings if existing
            Dictionary<string, string> queuePrinterDriverMap = Config.UserportalIppInstallerQueuePrinterDriverMap;

            // Map keys are strings, so oids are compared in their ToString form.
            List<string> deletedQueueOids = queueOids.Select(q => q.ToString()).ToList();

            List<string> keysToRemove = queuePrinterDriverMap.Keys
                .Where(key => deletedQueueOids.Contains(key))
                .ToList();

            // The map is written back to Config only when a key was removed, so no configuration
            // write happens otherwise. Example: map {A: d1, B: d2} with queue A deleted is stored
            // as {B: d2}.
            if (keysToRemove.Count > 0)
            {
                keysToRemove.ForEach(key => queuePrinterDriverMap.Remove(key));
                Config.UserportalIppInstallerQueuePrinterDriverMap = queuePrinterDriverMap;
            }
        }

        /// <summary>
        /// Departments themselves are not deleted here. Task args are filtered before user
        /// department ids and rule appliers, and the teamprint scan below mirrors the one in
        /// DeleteUsers.
        /// </summary>
        public static void DeleteDepartments(string execUser, List<DB.OID> departmentOids)
        {
            //delete permissions
            DB.DataBase.PermissionFactory.DeleteAllForDepartment(execUser, departmentOids);

            //delete department
            DeleteDepartmentsFromTask(departmentOids);
            DB.DataBase.UserFactory.DeleteDepartmentIds(departmentOids);
            DB.DataBase.RuleFactory.DeleteDepartmentIdsApplier(departmentOids);
            if (Config.RulesWizardUsage)
            {
                Rules.PythonScript.GenerateScript();
            }

            DB.IUser user = null;
            foreach (DB.OID oid in DB.DataBase.UserFactory.GetAllOids())
            {
                user = DB.DataBase.UserFactory.FindByOID(oid);
                if (user == null)
                {
                    continue;
                }

                if (user.Teamprint.Departments.Any(x => departmentOids.Contains(x)))
                {
                    user.Teamprint.RemoveDepartments(departmentOids);
                }
            }

        }

        /// <summary>
        /// Removes permissions tied to the domain through DeleteAllForGroupDomains, passing the
        /// single domain oid as a one-element list.
        /// </summary>
        public static void DeleteSecurityGroupsFromPermission(string execUser, DB.IDomain domain)
        {
            DB.DataBase.PermissionFactory.DeleteAllForGroupDomains(execUser, new List<DB.OID> { domain.Oid });
        }

        /// <summary>
        /// Loads every permission and deletes, one call each, those of content type Group_Entra_Id
        /// whose GroupEntraIdDomain string equals the domain oid string.
        /// </summary>
        public static void DeleteEntraIdGroupsFromPermissons(string execUser, DB.IDomain domain)
        {
            var permissions = DB.DataBase.PermissionFactory.GetAll();
            foreach (DB.IPermission permission in permissions)
            {
                if(permission.ContentType == ToolBox.Misc.PermContentType.Group_Entra_Id && permission.GroupEntraIdDomain.ToString() == domain.Oid.ToString())
                {
                    DB.DataBase.PermissionFactory.Delete(execUser, new List<DB.OID> { permission.Oid });
                }
            }

        }

        /// <summary>
        /// Matches each rule's Entra ID groups by comparing Domain with the passed domain using ==,
        /// not by oid string, and removes matches one group per call.
        /// </summary>
        public static void DeleteEntraIdGroupsFromRules(string execUser, DB.IDomain domain)
        {
            var rules = DB.DataBase.RuleFactory.GetAll();
            foreach(DB.Rules.IRule rule in rules)
            {
                foreach (Auth.AzureAdAuthentication.AzureAdGroup azureAdGroup in rule.EntraIdGroups){

                    if(azureAdGroup.Domain == domain)
                    {
                        rule.RemoveEntraIdGroups(new List<Auth.AzureAdAuthentication.AzureAdGroup> { azureAdGroup});
                    }

                }
            }
        }

        /// <summary>
        /// Only SyncTask tasks are checked. Their "oid" arg holds the domain oid as a
        /// string, and a matching task is deleted entirely.
        /// </summary>
        public static void DeleteDomainFromTask(DB.IDomain domain)
        {
            var tasks = DB.DataBase.TaskFactory.GetAllForTypes(new List<ToolBox.Misc.TaskType> { ToolBox.Misc.TaskType.SyncTask });

            foreach(var task in tasks)
            {
                if (task.Args.GetStringValue("oid").ToString() == domain.Oid.ToString())
                {
                    DB.DataBase.TaskFactory.Delete(task);
                }
            }
        }

        /// <summary>
        /// Removes the given user oids from the "users" arg of BalanceTask tasks and from the "oids"
        /// arg of QuotaTask tasks. Example: "a,b,c" minus {b} gives "a,c".
        /// </summary>
        static void DeleteUsersFromTask(List<DB.OID> userOids)
        {
            // Only BalanceTask and QuotaTask tasks are fetched; any other task type keeps its
            // args.
            var tasks = DB.DataBase.TaskFactory.GetAllForTypes(new List<ToolBox.Misc.TaskType> { ToolBox.Misc.TaskType.BalanceTask, ToolBox.Misc.TaskType.QuotaTask });

            // Oid strings are built once so Except can compare them with the split arg values.
            string[] userOidsStrings = new string[userOids.Count];

            var i = 0;
            foreach (DB.OID oid in userOids)
            {
                userOidsStrings[i] = oid.ToString();
                i++;
            }


            foreach (var task in tasks)
            {
                if( task.Class == ToolBox.Misc.TaskType.BalanceTask)
                {
                    ToolBox.Misc.Map<string, object> args = task.Args;
                    // Except is set-based: besides dropping the deleted oids it removes
                    // duplicates, e.g. a,a,b minus {b} gives a. An empty arg splits to one empty
                    // string and is written back empty.
                    string[] newUsersNames = args.GetStringValue("users").Split(',').Except(userOidsStrings).ToArray();
                    args.Put("users", string.Join(",", newUsersNames));
                    // Args is reassigned after Put so the task's setter receives the edited map.
                    task.Args = args;
                }else if(task.Class == ToolBox.Misc.TaskType.QuotaTask)
                {
                    ToolBox.Misc.Map<string, object> args = task.Args;
                    string[] oidsStrings = args.GetStringValue("oids").Split(',').Except(userOidsStrings).ToArray();
                    args.Put("oids", string.Join(",", oidsStrings));
                    task.Args = args;
                }

            }
        }

        /// <summary>
        /// Same filtering as DeleteUsersFromTask, applied to the "departments" arg of UserImport
        /// tasks. For QuotaTask tasks the "oids" arg is filtered by the department oids.
        /// </summary>
        private static void DeleteDepartmentsFromTask(List<DB.OID> departmentOids)
        {
            // Fetches BalanceTask and QuotaTask tasks; for BalanceTask the departments arg is
            // filtered, for QuotaTask the oids arg, both against the department oid strings.
            var tasks = DB.DataBase.TaskFactory.GetAllForTypes(new List<ToolBox.Misc.TaskType> { ToolBox.Misc.TaskType.BalanceTask, ToolBox.Misc.TaskType.QuotaTask });

            string[] OidsStrings = new string[departmentOids.Count];

            var i = 0;
            foreach (DB.OID oid in departmentOids)
            {
                OidsStrings[i] = oid.ToString();
                i++;
            }

            foreach (var task in tasks)
            {
                if (task.Class == ToolBox.Misc.TaskType.BalanceTask)
                {
                    ToolBox.Misc.Map<string, object> args = task.Args;
                    string[] newDepartmentsNames = args.GetStringValue("departments").Split(',').Except(OidsStrings).ToArray();
                    args.Put("departments", string.Join(",", newDepartmentsNames));
                    task.Args = args;
                }
                else if (task.Class == ToolBox.Misc.TaskType.QuotaTask)
                {
                    ToolBox.Misc.Map<string, object> args = task.Args;
                    // This is the same oids arg that DeleteUsersFromTask filters by user oids, so
                    // it can be shortened by either kind of oid.
                    string[] oidsStrings = args.GetStringValue("oids").Split(',').Except(OidsStrings).ToArray();
                    args.Put("oids", string.Join(",", oidsStrings));
                    task.Args = args;
                }
            }
        }
    }
}
