/*
 * Task kinds with explicit, consecutive values 0 to 35; Unknown = 0 is the zero default. Because
 * each number is written out, reordering members keeps their values, but a new member needs its
 * number stated, and the next unused one is 36.
 */
namespace quaravan.ToolBox.Misc
{
    public enum TaskType
    {
        Unknown = 0,
        ReportTask = 1,
        SyncTask = 2,
        BalanceTask = 3,
        QuotaTask = 4,
        RecordsSyncTask = 5,
        DBBackupTask = 6,
        DBRecordsBackupTask = 7,
        AddAndUpdateDeviceLocationTask = 8,
        CardIdsRemoveTask = 9,
        ProjectImportTask = 10,
        SendFeedbackTask = 11,
        EventLogCleanerTask = 12,
        EmailAuthenticationCleanderTask = 13,
        AdminNotificationTask = 14,
        LogDirCleanerTask = 15,
        PreviewCleanerTask = 16,
        PrintJobCleanerTask = 17,
        QueueJobCleanerTask = 18,
        EbxSessionCleanerTask = 19,
        EbxSessionTimeoutTask = 20,
        ADGroupsRefreshTask = 21,
        NotificationCleanerTask = 22,
        MongoDbLogRotateTask = 23,
        GetIpsForQueuesTask = 24,
        WorkflowCleanerTask = 25,
        RefreshCurrentUsageTask = 26,
        SinglePrintCleanerTask = 27,
        StatUpdateTask = 28,
        UserDeviceStatUpdateTask = 29,
        UserRemoveTask = 30,
        TerminalSessionCheckerTask = 31,
        InstantPrintRemoveTask = 32,
        ResolveHostnameToIpAddressesTask = 33,
        VirtualDirCleanerTask = 34,
        DownloadDirCleanerTask = 35,
    }
}
