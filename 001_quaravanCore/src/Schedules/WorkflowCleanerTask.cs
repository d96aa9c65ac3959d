/*
 * Removes workflow records in two passes. The first deletes workflows marked for deletion once
 * five minutes have passed since the mark. The second deletes every workflow older than the
 * configured cleaner timeout, whether marked or not. Device and user are looked up only for the
 * log text and fall back to empty strings when not found. Any exception stops the remaining work
 * for this run and is logged.
 */
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class WorkflowCleanerTask : IScheduleTask
    {
        #region IScheduleTask Members

        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            try
            {
                foreach (IEbxWorkflow wf_marked in DataBase.EbxWorkflowFactory.GetAllMarkedToDelete())
                {
                    // MarkedAsDeleted is nullable, and reading .Value below would throw on null.
                    if (wf_marked.MarkedAsDeleted != null)
                    {
                        string deviceUniqueIdentifier = "";
                        string userName = "";
                        IDevice dev = DataBase.DeviceFactory.FindByOID(wf_marked.DeviceId);
                        if (dev != null)
                        {
                            deviceUniqueIdentifier = dev.UniqueIdentifier;
                        }
                        IUser user = DataBase.UserFactory.FindByOID(wf_marked.UserId);
                        if (user != null)
                        {
                            userName = user.Name;
                        }

                        System.DateTime t = wf_marked.MarkedAsDeleted.Value;
                        // Example: a workflow marked at 12:00 is deleted on the first run at or
                        // after 12:05. Earlier runs leave it for a later one.
                        if (t.AddMinutes(5) <= System.DateTime.Now)
                        {
                            Logger.General().Info(deviceUniqueIdentifier, "Deleting Workflow ID " + wf_marked.WorkflowId.ToString() + " for user " + userName + " becaues it was marked to delete. (PrintJobId: " + wf_marked.PrintJobId + ")");
                            DataBase.EbxWorkflowFactory.Delete(wf_marked, "was marked as deleted");
                        }
                    }
                }


                foreach (IEbxWorkflow wf in DataBase.EbxWorkflowFactory.GetAll())
                {
                    // Example: with a timeout of 86400000 ms, any workflow created 24 hours ago or
                    // more is deleted.
                    if (wf.Created.AddMilliseconds(Config.WorkflowCleanerTimeout) <= System.DateTime.Now)
                    {
                        string deviceUniqueIdentifier = "";
                        string userName = "";
                        IDevice dev = DataBase.DeviceFactory.FindByOID(wf.DeviceId);
                        if (dev != null)
                        {
                            deviceUniqueIdentifier = dev.UniqueIdentifier;
                        }
                        IUser user = DataBase.UserFactory.FindByOID(wf.UserId);
                        if (user != null)
                        {
                            userName = user.Name;
                        }
                        // Converts the timeout to hours for the log and the delete reason. For
                        // example, 86400000 ms gives "24" and 5400000 ms gives "1.5", with the
                        // decimal separator following the current culture.
                        string timeout = System.TimeSpan.FromMilliseconds(Config.WorkflowCleanerTimeout).TotalHours.ToString() ?? "";
                        Logger.General().Error(deviceUniqueIdentifier, "Deleting Workflow ID " + wf.WorkflowId.ToString() + " for user " + userName + " because it is " + timeout + " h old. (PrintJobId: " + wf.PrintJobId + ")");
                        DataBase.EbxWorkflowFactory.Delete(wf, "old workflow (" + timeout + " h)");
                    }
                }
            }
            catch (System.Exception e)
            {
                // An exception from any lookup or delete ends both passes for this run, and the
                // remaining workflows wait for the next run.
                Logger.System().Error(e);
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }

        #endregion IScheduleTask Members
    }
}
