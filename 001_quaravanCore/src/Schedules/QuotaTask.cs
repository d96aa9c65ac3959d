/*
 * Scheduled task that applies one quota change to a group of users, departments or devices. The
 * quota name and value come from the "quota" and "value" args. An "action" equal to "add" passes
 * add = true to the factory, and any other value passes false. The "target" arg picks the entity
 * kind and whether all entities or an explicit OID list from "oids" are changed. Every change is
 * made in the name of the fixed "Scheduler" user, and any exception is logged rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quaravan.Core.DB;
using static quaravan.Core.DB.DataBase;
using quaravan.Core.Log;
using quaravan.Core.Misc;
using quaravan.ToolBox.Misc;
using ILogger = quaravan.ToolBox.Logger.SystemLogWriter;

namespace quaravan.Core.Schedules
{
    internal sealed class QuotaTask : IScheduleTask
    {
        private static readonly ILogger Logger = Core.Log.Logger.System();

        /// <summary>
        /// Recorded as the acting user on every quota change this task makes.
        /// </summary>
        private static readonly string ExecUser = "Scheduler";

        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                // The map holds exactly one entry, so each run changes a single quota.
                Map<string, string> changeQuota = new Map<string, string>();
                changeQuota.Add(args.GetStringValue("quota"), args.GetStringValue("value"));
                bool add = args.GetStringValue("action") == "add";
                string target = args.GetStringValue("target");
                List<OID> oids;
                // A target that matches none of the cases does nothing and logs nothing.
                switch (target)
                {
                    case "allusers":
                        Logger.Info("'{0}': change quota for all users", TaskName);
                        oids = UserFactory.GetAllOids();
                        UserFactory.MultipleChangeQuota(ExecUser, oids, changeQuota, add);
                        break;
                    case "users":
                        // When the parsed list is empty, both the change and its log line are
                        // skipped. The "all" cases, by contrast, call the factory even if it
                        // returns no entities.
                        oids = Tools.ToOidList(args.GetStringValue("oids"));
                        if (oids.Count > 0)
                        {
                            Logger.Info("'{0}': change quota for {1} users", TaskName, oids.Count);
                            UserFactory.MultipleChangeQuota(ExecUser, oids, changeQuota, add);
                        }
                        break;
                    case "alldepartments":
                        Logger.Info("'{0}': change quota for all departments", TaskName);
                        // Departments and devices are listed through GetAll and reduced to their
                        // OIDs, whereas users come from a dedicated GetAllOids call.
                        oids = DepartmentFactory.GetAll().Select(user => user.Oid).ToList();
                        DepartmentFactory.MultipleChangeQuota(ExecUser, oids, changeQuota, add);
                        break;
                    case "departments":
                        List<OID> departmentsOids = Tools.ToOidList(args.GetStringValue("oids"));
                        if (departmentsOids.Count > 0)
                        {
                            Logger.Info("'{0}': change quota for {1} departments", TaskName, departmentsOids.Count);
                            DepartmentFactory.MultipleChangeQuota(ExecUser, departmentsOids, changeQuota, add);
                        }
                        break;
                    case "alldevices":
                        Logger.Info("'{0}': change quota for all devices", TaskName);
                        List<OID> devicesOids = DeviceFactory.GetAll().Select(user => user.Oid).ToList();
                        DeviceFactory.MultipleChangeQuota(ExecUser, devicesOids, changeQuota, add);
                        break;
                    case "devices":
                        List<OID> oidDevices = Tools.ToOidList(args.GetStringValue("oids"));
                        if (oidDevices.Count > 0)
                        {
                            Logger.Info("'{0}': change quota for {1} devices", TaskName, oidDevices.Count);
                            DeviceFactory.MultipleChangeQuota(ExecUser, oidDevices, changeQuota, add);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
