/*
 * Describes one Ebx workflow of a user on a device. It is identified both by its OID and by an
 * integer WorkflowId.
 */
using System;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IEbxWorkflow
    {
        // Public
        OID Oid { get; }
        int WorkflowId { get; }
        OID UserId { get; }
        OID DeviceId { get; }
        WorkflowType Type { get; }
        string Project { get; set; }
        string Subproject { get; set; }
        string PrintJobId { get; set; }
        WorkflowEventNameType Status { get; set; }
        /// <summary>
        /// MarkedAsDeleted is nullable, so a workflow can exist without any deletion time set.
        /// </summary>
        DateTime? MarkedAsDeleted { get; set; }
        DateTime Created { get; set; }
    }
}
