using quaravan.ToolBox.Misc;
using System;

namespace quaravan.Core.DB
{
    /// <summary>
    /// A task holds information for an background event that is executed by the service asynchronousley
    /// </summary>
    public interface ITask
    {
        OID Oid { get; }
        string Name { get; set; }
        string Description { get; set; }
        bool Enabled { get; set; }
        TaskType Class { get; set; }
        /// <summary>
        /// Values are typed as object, so each task type must cast its own arguments.
        /// </summary>
        Map<string, object> Args { get; set; }
        DateTime NextRun { get; set; }
        /// <summary>
        /// The interval reference is get-only, but its fields are settable.
        /// </summary>
        ITaskInterval ScheduleInterval { get; }
        bool IgnoreMissed { get; set; }
        DateTime Created { get; }


        /// <summary>
        /// NextRun is settable directly. These two methods recompute it, one of them for the
        /// IgnoreMissed case.
        /// </summary>
        void UpdateNextRun();
        void UpdateIgnoredNextRun();

    }
}
