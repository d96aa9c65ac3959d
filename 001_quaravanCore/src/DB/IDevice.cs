/*
 * Describes one printing device. It holds the device's addresses, type, queues, prices, quota,
 * card and SNMP settings, and login lock state, plus type-specific Ebx, Hp and Esf parts. It also
 * carries the health data DeviceHealthCollector writes: status, last-online time, uptime, toner
 * levels and drawers.
 */
using quaravan.ToolBox.Misc;
using quaravan.Core.DB.Device;
using quaravan.Core.DB.NestedBson;
using System;
using System.Collections.Generic;

namespace quaravan.Core.DB
{
    public interface IDevice : IPrintSettings
    {
        OID Oid { get; }

        /// <summary>
        /// Read-only here, unlike ResolvedIpAddress. DeviceHealthCollector skips a device when both
        /// of them are empty.
        /// </summary>
        string IpAddress { get; }

        string ResolvedIpAddress { get; set; }

        /// <summary>
        /// DeviceHealthCollector uses this as the key for its log entries.
        /// </summary>
        string UniqueIdentifier { get; }

        DeviceType Type { get; set; }

        string Model { get; set; }

        String SerialNumber { get; set; }

        String Description { get; set; }

        String NameForReport { get; set; }

        /// <summary>
        /// DeviceHealthCollector overwrites this only with a non-empty location read from the
        /// device.
        /// </summary>
        String Location { get; set; }

        String SenderEmail { get; set; }

        String DirectoryService { get; set; }

        /// <summary>
        /// Read-only list. Queues change through AddQueue, AddQueues, RemoveQueue and RemoveQueues.
        /// </summary>
        List<OID> QueueIds { get; }

        DeviceConnectionType ConnectionType { get; set; }

        int RawPort { get; set; }

        string IppUrl { get; set; }

        Boolean AnonymPrintEnabled { get; set; }

        IPrices Prices { get; }

        Boolean UseQuota { get; set; }

        IQuota Quota { get; }

        OID CardProfileID { get; set; }

        Boolean CardAssign { get; set; }

        Boolean CardAssignAfterLogin { get; set; }

        Boolean CardAssignPinFirst { get; set; }

        Boolean CardAssignShowCardId { get; set; }

        EbnDisplayMode EbnDisplayMode { get; set; }

        int RefreshInterval { get; set; }

        int SnmpPort { get; set; }

        int SnmpTimeout { get; set; }

        Boolean ShowPrintAndKeepButton { get; set; }

        String SnmpCommunity { get; set; }

        Boolean QuickPrint { get; set; }

        Boolean QuickPrintNotify { get; set; }

        int QuickPrintWait { get; set; }

        Boolean KeepJobsAfterPrintingDefault { get; set; }

        Boolean KeepJobsAfterPrintingUserEditable { get; set; }

        Boolean HideColorPrintIfNoRights { get; set; }

        /// <summary>
        /// Each type-specific part has a matching Create method below.
        /// </summary>
        IEbx EbxOrNull { get; }

        IHp HpOrNull { get; }

        IEsf EsfOrNull { get; }

        DateTime Created { get; }

        DateTime LastLogin { get; set; }

        DateTime LastAccounted { get; set; }

        DateTime LastLoginAttemptAt { get; set; }

        int FailedAttemptsCount { get; set; }

        /// <summary>
        /// Both lock values are getters only; they sit next to the settable failed-attempt count
        /// and last attempt time.
        /// </summary>
        bool IsLocked { get; }

        TimeSpan LockedRemainingTime { get; }

        bool ServiceModeEnabled { get; set; }

        String ServiceModeMessage { get; set; }

        String LocalHostname { get; set; }

        String LocalIpAddress { get; set; }

        bool License { get; set; }

        IEbx CreateEbx();

        IHp CreateHp();

        IEsf CreateEsf();

        bool AddQueue(IQueue queue);

        void AddQueues(List<IQueue> queues);

        bool RemoveQueue(IQueue queue);

        void RemoveQueues(List<IQueue> queues);

        bool IsLicensedOrTrial();

        bool IsEco { get; set; }

        bool NotifyUserAboutFailedJobs { get; set; }

        OID FallbackQueueID { get; set; }

        bool IsColor { get; set; }

        bool IsDuplex { get; set; }

        string AppVersion { get; set; }

        // Workaround for ESF cards
        string CardAssignId { get; set; }
        DateTime CardAssignProcessStartedAt { get; set; }

        // Failed login time tracking
        int WrongAuthCount { get; set; }

        DateTime WrongAuthTime { get; set; }

        bool SupportStaple { get; set; }

        Boolean IsInstantPrintAllowed { get; set; }

        string EwbMode { get; set; }

        string EwbResolution { get; set; }

        /// <summary>
        /// Set on every health poll. Offline makes DeviceHealthCollector reset Uptime to 0 and stop
        /// there.
        /// </summary>
        DeviceStatus DeviceHealthStatus { get; set; }

        /// <summary>
        /// Set by DeviceHealthCollector only for Ebx, SOLVIMEXGENERIC and Hp devices, not for Esf.
        /// </summary>
        DateTime LastOnline { get; set; }

        /// <summary>
        /// Left unchanged when the SNMP uptime read fails.
        /// </summary>
        long Uptime { get; set; }

        /// <summary>
        /// Toner values are plain ints. IDeviceFactory.CheckTonerLevel maps a level to low, empty,
        /// not-installed and exists flags.
        /// </summary>
        int TonerYellow { get; set; }

        int TonerMagenta { get; set; }

        int TonerCyan { get; set; }

        int TonerBlack { get; set; }

        int TonerErasableBlue { get; set; }

        int TonerEsfImagingUnit { get; set; }

        int TonerEsfMaintenanceKit { get; set; }

        /// <summary>
        /// Read-only list. Drawers change through SetDrawer and RemoveAllDrawers.
        /// </summary>
        List<IDrawer> Drawers { get; }

        void SetDrawer(int number, int level, PaperFormat paperFormat);

        void RemoveAllDrawers();

        bool HasSuspendedJobs { get; set; }

        String EsfDeviceStatusMessage { get; set; }

        String EsfDeviceSubsystem { get; set; }

        bool IsOnline { get; }

        string OdcaError { get; set; }
    }
}
