/*
 * Describes one stored print job. It holds identity, owner, queue, page and copy counts, paper and
 * duplex layout, print language, origin and project data. A job can hold a print object, which
 * CreatePrintObject builds for a device or a queue, PrintOrNull reads and RemovePrintObject drops.
 * The queue and user can be reassigned, and the popup and script conversion settings can be set.
 */
using System;
using quaravan.ToolBox.Misc;


namespace quaravan.Core.DB
{
    public interface IJob
    {
        // Public
        OID Oid { get; }
        string JobId { get; }
        OID UserOid { get; }
        string UserName { get; }
        string Owner { get; }
        string DocumentName { get; set; }
        int WinspoolerId { get; }
        string IppJobId { get; }
        OID QueueId { get; set; }
        long Size { get; }
        /// <summary>
        /// Pages, PagesBw and PagesColor are separate read-only counts, and Copies is held apart
        /// from them.
        /// </summary>
        int Pages { get; }
        int PagesBw { get; }
        int PagesColor { get; }
        int Copies { get; }
        bool Color { get; }
        string RenderMode { get; }
        PaperFormat Format { get; }
        bool Duplex { get; }
        EbxDuplexMode DuplexMode { get; }
        HpDuplexMode HpDuplexMode { get; }
        int PaperLength { get; }
        int PaperWidth { get; }
        PrintJobLanguage PJL { get; }
        string Client { get; }
        string AppName { get; }
        /// <summary>
        /// Submitted is nullable, so a job can lack a submit time.
        /// </summary>
        Nullable<DateTime> Submitted { get; }
        string ProjectName { get; set; }
        string SubprojectName { get; set; }
        bool TeamprintPrivate { get; set; }
        PopupType PopupType { get; set; }
        bool PopupDirect { get; set; }
        bool ScriptConvertToDuplex { get; set; }
        bool ScriptConvertToBW { get; set; }
        bool ScriptConvertToEB { get; set; }
        /// <summary>
        /// PrintOrNull may be null, so check it before use.
        /// </summary>
        IPrint PrintOrNull { get; }
        CreatorType Creator { get; }

        DateTime Created { get; set; }

        // Methods
        IPrint CreatePrintObject(IDevice device, IUser user);
        IPrint CreatePrintObject(IQueue targetQueue, IUser user);
        void RemovePrintObject();
        void ChangeQueue(IQueue newQueue);
        void ChangeUser(IUser newUser);

        int RuleCounter { get; set; }
        /// <summary>
        /// These settable members hold the rule counter, SNMP accounting status, hidden and
        /// raw-print flags, and conversion timings as long values.
        /// </summary>
        SnmpAccountingStatus SnmpAccountingStatus { get; set; }
        bool Hidden { get; set; }
        bool DirectRawPrint { get; set; }
        PjlHeaderType PjlHeaderType { get; set; }
        bool IsIpp { get; set; }
        long PdfConvertionTime { get; set; }
        long PdfConvertionTimeServer { get; set; }
        string ClientId { get; set; }
        string GatewayId { get; set; }

    }
}
