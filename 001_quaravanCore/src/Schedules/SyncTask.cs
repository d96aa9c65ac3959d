/*
 * Starts a directory synchronization for one domain. The domain OID comes from the "oid" argument,
 * and the other arguments switch individual user fields on or off. At most one SyncProcess per
 * task name runs: if one is already registered under TaskName, a warning event is raised instead
 * of starting another. The chosen options are logged before the process is created. Any exception,
 * such as a failed cast of an argument, is logged and swallowed.
 */
using System;
using System.Collections.Generic;
using quaravan.Core.DB;
using quaravan.Core.Sync;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;
using quaravan.Core.Misc;
using static quaravan.Core.DB.DataBase;

namespace quaravan.Core.Schedules
{
    sealed class SyncTask : IScheduleTask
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
                // Without an oid argument nothing happens, and an oid that matches no domain also
                // returns silently.
                String domainOidStr = args.GetStringValue("oid");
                IDomain domain = null;
                if (!String.IsNullOrEmpty(domainOidStr))
                {
                    if ((domain = DomainFactory.FindByOID(Oid.Parse(domainOidStr))) == null) return;

                    if (SyncProcess.FindInstance(TaskName) == null)
                    {
                        // Missing arguments take the default given here. Present ones are unboxed
                        // directly, so a value stored as another type, such as a string "true" or
                        // a long, throws and ends the run in the catch below.
                        bool addNewUser = (bool)args.Get("addNewUser", true);
                        bool syncDisplayName = (bool)args.Get("syncDisplayName", true);
                        bool syncEmail = (bool)args.Get("syncEmail", true);
                        bool syncHomeDir = (bool)args.Get("syncHomeDir", true);
                        bool syncDepartment = (bool)args.Get("syncDepartment", true);
                        bool syncCard = (bool)args.Get("syncCard", true);
                        bool syncPin = (bool)args.Get("syncPin", true);
                        bool randomPin = (bool)args.Get("randomPin", false);
                        int randomPinLength = (int)args.Get("randomPinLength", 5);
                        bool emailPin = (bool)args.Get("emailPin", false);
                        bool syncAlias = (bool)args.Get("syncAlias", true);
                        bool syncAliasRemoveOld = (bool)args.Get("syncAliasRemoveOld", true);
                        bool syncAliasRemoveSpaces = (bool)args.Get("syncAliasRemoveSpaces", true);


                        // log
                        List<string> options = new List<string>();
                        options.Add(String.Format("'{0}': synchronization for domain '{1}'", TaskName, domain.Name));
                        options.Add(String.Format("     'addNewUser': {0}", addNewUser ? "yes" : "no"));
                        options.Add(String.Format("     'syncDisplayName': {0}", syncDisplayName ? "yes" : "no"));
                        options.Add(String.Format("     'syncEmail': {0}", syncEmail ? "yes" : "no"));
                        options.Add(String.Format("     'syncHomeDir': {0}", syncHomeDir ? "yes" : "no"));
                        options.Add(String.Format("     'syncDepartment': {0}", syncDepartment ? "yes" : "no"));
                        options.Add(String.Format("     'syncCard': {0}", syncCard ? "yes" : "no"));
                        options.Add(String.Format("     'syncPin': {0}", syncPin ? "yes" : "no"));
                        options.Add(String.Format("     'syncAlias': {0}", syncAlias ? "yes" : "no"));
                        options.Add(String.Format("     'randomPin': {0}", randomPin ? "yes" : "no"));
                        options.Add(String.Format("     'randomPinLength': {0}", randomPinLength));
                        options.Add(String.Format("     'emailPin': {0}", emailPin ? "yes" : "no"));
                        options.Add(String.Format("     'syncAlias': {0}", syncAlias ? "yes" : "no"));
                        options.Add(String.Format("     'syncAliasRemoveOld': {0}", syncAliasRemoveOld ? "yes" : "no"));
                        options.Add(String.Format("     'syncAliasRemoveSpaces': {0}", syncAliasRemoveSpaces ? "yes" : "no"));

                        // The option list goes to the log in one call, with the first line naming
                        // the task and the domain.
                        Logger.System().Info(options);


                        // Arguments are positional, so their order must match SynchronizeTask;
                        // taskManuallyExecuted sits between emailPin and syncAlias.
                        SyncProcess.Create(TaskName).SynchronizeTask(domain, addNewUser, syncDisplayName, syncEmail, syncHomeDir, syncDepartment, syncCard, syncPin, randomPin, randomPinLength, emailPin, taskManuallyExecuted, syncAlias, syncAliasRemoveOld, syncAliasRemoveSpaces);
                    }
                    else
                    {
                        EventLogger.Warning("schedules.task.sync.is_running", new string[] { TaskName });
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
