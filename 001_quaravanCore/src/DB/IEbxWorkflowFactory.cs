/*
 * Declares queries and lifecycle calls for Ebx workflows. These cover lookups by device, user and
 * WorkflowId, lists of active, paused or not-completed workflows, creation, and deletion with a
 * reason string.
 */
using System;
using System.Collections.Generic;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IEbxWorkflowFactory
    {
        IEbxWorkflow GetWorkflow(IDevice device, IUser user, int workflowId);
        IEbxWorkflow GetWorkflow(IDevice device, int workflowId);
        /// <summary>
        /// Unlike GetWorkflow, this returns a sequence of matches for one device and WorkflowId.
        /// </summary>
        IEnumerable<IEbxWorkflow> GetWorkflows(IDevice device, int workflowId);
        IEbxWorkflow GetLogoutEventWorkflow(IDevice device, IUser user);
        List<IEbxWorkflow> GetAllNotCompleted(IDevice device, IUser user);
        List<IEbxWorkflow> GetAll();
        List<IEbxWorkflow> GetAllToHandle();
        bool HasUserActiveJobs(IUser user);
        bool HasUserActiveJobsOnOtherDevices(IDevice device, IUser user);
        List<IEbxWorkflow> GetActiveJobs(IUser user);
        List<IEbxWorkflow> GetPausedAndSupspendedJobsForDevice(IDevice device, IUser user);
        IEbxWorkflow CreateWorkflow(IDevice device, IUser user, int workflowId, WorkflowType type);
        /// <summary>
        /// This overload of CreateWorkflow also takes a DateTime.
        /// </summary>
        IEbxWorkflow CreateWorkflow(IDevice device, IUser user, int workflowId, WorkflowType type, DateTime dateTime);
        /// <summary>
        /// Bulk delete returns a long, while the single-workflow overload returns a bool. Both take
        /// a reason string.
        /// </summary>
        long Delete(List<OID> oids, string reason);
        bool Delete(IEbxWorkflow workflow, string reason);
        void DeleteLogout(IDevice device, IUser user);
        List<IEbxWorkflow> GetAllMarkedToDelete();
    }
}
