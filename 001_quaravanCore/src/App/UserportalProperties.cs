namespace quaravan.Core.App
{
    /// <summary>
    /// Values of Config.UserportalIppInstallerQueuePrinterDriverMap that name no driver folder:
    /// the queue uses the default printer driver (Config.UserportalIppInstallerDefaultPrinterDriver),
    /// or its variant for the user's own system. A mapped driver that is no longer installed
    /// falls back to PrinterDriverDefaultCase.
    /// </summary>
    public static class UserportalProperties
    {
        public const string PrinterDriverDefaultCase = "default";

        public const string PrinterDriverDefaultCaseUA = "default_ua";
    }
}
