namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Source that created a print job; UNKNOWN = 0 is the default.
    /// </summary>
    public enum CreatorType
    {
        UNKNOWN = 0,
        WIN_SPOOLER = 1,
        WEB_UPLOAD = 2,
        EMAIL = 3,
        ERROR_HANDLER = 4,
        MOBILE_UPLOAD = 5,

        /// <summary>Popup - download pdf and print from mobile device.</summary>
        POPUP_UNKNOWN_USER = 6,

        /// <summary>AsposeModule.</summary>
        ASPOSE_MODULE = 7,

        /// <summary>ClientService.</summary>
        CLIENT_SERVICE = 8,
        ESCL = 9,
        Mopria = 10
    }
}
