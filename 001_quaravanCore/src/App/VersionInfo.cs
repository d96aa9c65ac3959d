namespace quaravan.Core.App
{
    /// <summary>
    /// The version the module loggers print in their header line: the number and its suffix.
    /// </summary>
    public static class VersionInfo
    {
        public const string Version = "5.7.3";

        public const string VersionExt = "";
    }
}
