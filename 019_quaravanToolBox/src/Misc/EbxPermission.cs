namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// i.e. the "permission mask"
    /// These are the 16 possible rights a user can have on an e-BridgeX device. A null value means "use the default", i.e. the one set for the device by the DefaultRightProfile.
    /// </summary>
    public enum EbxPermission
    {
        /// <summary>
        /// The values 0 to 15 are bit positions of the 16-right permission mask, for example
        /// ColorPrint is bit 7 (value 128); do not renumber them.
        /// </summary>
        CopyJob = 0,
        PrintJob = 1,
        PrintManagement = 2,
        RemoteScan = 3,
        InternetFaxTransmission = 4,
        FaxTransmission = 5,
        FaxReceivedPrint = 6,
        ColorPrint = 7,
        StoreToLocalStorage = 8,
        StoreToUSBDevice = 9,
        SendEmail = 10,
        StoreToRemoteServer = 11,
        WSScanPush = 12,
        eFilingAccess = 13,
        EWBAccess = 14,
        USBDirectPrint = 15,
        AllowLogin = 16,
        ExternalAccess = 17,
        PrivateJobsAccess = 18,
        OwnerJobsChange = 19,
        ScanToNetwork = 20,
        ScanToUser = 21,
        ScanToDepartment = 22,
        ScanToMyself = 23,
        AdministratorSettings = 24
    }
}
