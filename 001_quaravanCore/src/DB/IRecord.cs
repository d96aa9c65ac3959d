using quaravan.Core.App;
using quaravan.ToolBox.Misc;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    /// <summary>
    /// Can be used to hold additional data about events that occured on a system.
    /// This data can be processed into fancy reports by <see cref="IReport"/>
    /// </summary>
    public interface IRecord
    {
        // Data Base
        OID Oid { get; }
        /// <summary>
        /// Nearly every field is get-only. OnlyKeepInMemory and the two job sizes are the only
        /// plain setters.
        /// </summary>
        RecordType Type { get; }
        string UserName { get; }
        string UserFullname { get; }
        string UserEmail { get; }
        string UserPin { get; }
        string UserPrincipalName { get; }
        string Department { get; }
        string DomainName { get; }
        string JobId { get; }
        string Device { get; }
        string IpSerialOrName { get; }
        string Serial { get; }
        string Model { get; }
        string Location { get; }
        string Description { get; }
        RecordDeviceType DeviceType { get; }
        string SendingHost { get; }
        string DocumentName { get; }
        /// <summary>
        /// Cost and the page counts are int, while UploadJobSize and DownloadJobSize are long.
        /// </summary>
        DateTime SubmissionTime { get; }
        DateTime FinishTime { get; }
        string WorkflowID { get; }
        string Project { get; }
        string Subproject { get; }
        int Cost { get; }
        bool HasColorPages { get; }
        int Accounted { get; }
        int PrintPages { get; }
        int ScanPages { get; }
        int FaxPages { get; }
        int EcoPages { get; }
        string EcoReason { get; }
        /// <summary>
        /// One IRecordPrint per print entry, each with its own pages, format, colour mode and
        /// duplex.
        /// </summary>
        List<IRecordPrint> Prints { get; }
        DateTime Created { get; }

        bool OnlyKeepInMemory { get; set; }
        long UploadJobSize { get; set; }
        long DownloadJobSize { get; set; }

        /// <summary>
        /// The user and document fields are get-only, so these methods are the only way to change
        /// them. Each one also takes setOnlyKeepInMemory, which goes with the OnlyKeepInMemory
        /// property.
        /// </summary>
        /// <summary>
        /// A detached copy in memory: changes to it are not written to the database.
        /// </summary>
        IRecord Copy();
        void SetWithoutWriteToDbUserName(string userName, bool setOnlyKeepInMemory);
        void SetWithoutWriteToDbUserFullName(string userFullName, bool setOnlyKeepInMemory);
        void SetWithoutWriteToDbUserPrincipalName(string userPrincipalName, bool setOnlyKeepInMemory);
        void SetWithoutWriteToDbUserEmail(string userEmail, bool setOnlyKeepInMemory);
        void SetWithoutWriteToDbDocumentName(string documentName, bool setOnlyKeepInMemory);
        void SetWithoutWriteToDbUserPin(string userPin, bool setOnlyKeepInMemory);
    }
}
