/*
 * Declares a print's stored data: the device and target queue, per-print overrides, status, queue
 * position, timing and error fields. The device and target queue are exposed only as OIDs but are
 * set through the full IDevice and IQueue objects.
 */
using System;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB
{
    /// <summary>
    /// A print is the target queue for a job
    /// </summary>
    public interface IPrint
    {
        /// <summary>
        /// Read-only here; it changes only through SetDevice.
        /// </summary>
        OID DeviceID { get; }
        void SetDevice(IDevice device);
        OID TargetQueueID { get; }
        void SetTargetQueue(IQueue targetQueue);
        PrintJobStatus Status { get; set; }
        bool Keep { get; set; }
        /// <summary>
        /// Despite the Set prefix, these are ordinary read-write properties, not methods.
        /// </summary>
        string SetColor { get; set; }
        EbxDuplexMode SetDuplex { get; set; }
        HpDuplexMode SetHpDuplex { get; set; }
        EbxStapleMode SetStaple { get; set; }
        int SetCopies { get; set; }
        int QueuePosition { get; set; }
        bool EwbSinglePrint { get; set; }
        DateTime StartTime { get; set; }
        DateTime LastOk { get; set; }
        string LastError { get; set; }
        string FileName { get; set; }
        string WorkflowId { get; set; }
        string PrintUserName { get; set; }
        OID PrintUserOid { get; set; }
        int HpJobId { get; set; }
    }
}
