namespace quaravan.Core.DB.Device
{
    public interface IEsf
    {
        bool GuestLoginEnabled { get; set; }
        bool ShowGuestScreenFirst { get; set; }
        /// <summary>
        /// Holds the OID of the user account used for guest logins, not the account itself.
        /// </summary>
        OID GuestUser { get; set; }

        /// <summary>
        /// will be translated with translationkey of display()
        /// </summary>
        string GuestButtonText { get; set; }

        bool SkipEmptyJoblist { get; set; }

        /// <summary>
        /// Held as a single string, not as a list.
        /// </summary>
        string SupportedPrintMediaSizes { get; set; }
    }
}
