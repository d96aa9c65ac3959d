namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Fixed names and markers shared by the programs.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Joins the document name and the job id in the spooler's job name; split back on the way in.
        /// </summary>
        public const string SplitterBetweenNameAndJobId = "_#JOBID#_";

        /// <summary>
        /// Prefix of record fields stored encrypted.
        /// </summary>
        public const string CryptMarker = "#CRYPT#";

        /// <summary>
        /// Name of the device's operator account, whose jobs are booked on the user found in the job.
        /// </summary>
        public const string Printope = "printope";

        /// <summary>
        /// Names of the placeholder users.
        /// </summary>
        public const string UnknownCard = "UnknownCard";
        public const string NoUser = "NoUser";
        public const string UnknownUser = "UnknownUser";

        public const string ReportFilePrefix = "report";
        public const string QrCodesFilePrefix = "qrcodes";

        /// <summary>
        /// Administrator password used for an HP device when none is configured.
        /// </summary>
        public const string HpDeviceAdminPass = "";

        /// <summary>
        /// Administrator name and password used for an EBX device when the management page leaves them empty.
        /// </summary>
        public const string EbxDeviceAdminName = "";
        public const string EbxDeviceAdminPass = "";
    }
}
