/*
 * Expires instant-print grants. For each user's instant-print record, it removes the queue-device
 * relations whose end time has passed, or all of them when the user portal no longer allows
 * instant print. A record with no relations left is removed outright for that user. Log messages
 * use the user's full name when the user still exists, and otherwise the raw user id.
 */
using System;

using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.Core.InstanPrint;
using quaravan.Core.DB.InstantPrint;

using quaravan.ToolBox.Misc;

namespace quaravan.Core.Schedules
{
    internal sealed class InstantPrintRemoveTask : IScheduleTask
    {
        public string TaskName { get; set; }

        public void Execute(Map<string, object> args, bool taskManuallyExecuted)
        {
            foreach (IInstantPrint queueInstantPrintRelation in DataBase.InstantPrintFactory.GetAll())
            {
                String user = queueInstantPrintRelation.UserId.ToString();
                IUser u = DataBase.UserFactory.FindByOID(queueInstantPrintRelation.UserId);
                if (u != null)
                {
                    user = u.Fullname;
                }
                if (queueInstantPrintRelation.QueueDeviceRelations.Count > 0)
                {
                    foreach (IQueueDeviceRelation queueInstantPrint in queueInstantPrintRelation.QueueDeviceRelations)
                    {
                        // A relation ending exactly now counts as expired. Turning off
                        // UserportalAllowInstantPrint removes every relation on the next run,
                        // whatever its end time.
                        if (queueInstantPrint.EndTime <= DateTime.Now || !App.Config.UserportalAllowInstantPrint)
                        {
                            Logger.System().Info("Removing instant print for queue " + queueInstantPrint.QueueId + " because expired. Was created by " + user);
                            DataBase.InstantPrintFactory.RemoveQueueDeviceRelationForUser(queueInstantPrintRelation.UserId, queueInstantPrint);
                        }
                    }
                }
                else
                {
                    DataBase.InstantPrintFactory.RemoveAllQueueDeviceRelationForUser(queueInstantPrintRelation.UserId);
                    Logger.System().Info("Removed all empty instant print items for user " + user);
                }
            }
        }

        public void UpdateAfterExecute(ITask task)
        {
        }
    }
}
