/*
 * Declares lookup, creation and deletion for scheduled tasks. Create takes a start time, a
 * TaskType and an argument map. GetAllToExecute takes no filter, so its selection rule lives in
 * the implementation.
 */
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;
namespace quaravan.Core.DB
{
    public interface ITaskFactory
    {
        ITask FindByName(string name);
        ITask FindByOID(OID oid);
        List<ITask> GetAllForTypes(List<TaskType> types);
        List<ITask> GetAll();
        List<ITask> GetAllToExecute();
        long CountAll();

        ITask Create(string name, DateTime start, TaskType clazz, Map<string, object> args);
        void CreateDefaults();
        long Delete(ITask task);
    }
}
