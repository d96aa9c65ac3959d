/*
 * Declares a stored print queue. Through IComparable<IQueue>, lists of queues can be sorted
 * directly. Oid, Type, MonitorID and Created are read-only. DirectOrNull gives an IDirectQueue
 * view that callers must null-check.
 */
using System;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    public interface IQueue : IComparable<IQueue>
    {
        OID Oid { get; }
        string Name { get; set; }
        QueueType Type { get; }
        OID MonitorID { get; }
        string Path { get; set; }
        IDirectQueue DirectOrNull { get; }
        OID TargetDeviceID { get; set; }
        int DeleteJobsAfterHours { get; set; }
        DateTime Created { get; }

        bool AcceptsUploads { get; set; }
        bool IsPersonalizable { get; set; }
        bool IsShownInChrome { get; set; }
        string IppQueue { get; set; }
        bool IsInstantPrintAllowed { get; set; }
        bool IsLocalStorage { get; set; }

        /// <summary>
        /// The Set-prefixed members are plain read-write string properties for paper handling, not
        /// setter methods.
        /// </summary>
        string SetDrawer { get; set; }
        string SetPaperSize { get; set; }
        string SetPaperType { get; set; }
        string SetScalingType { get; set; }
        AsposePaperFormat ConvertImageSize { get; set; }
    }
}
