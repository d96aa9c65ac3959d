/*
 * Describes one mail print source: its name, size limits, body and notification options, target
 * queue, and protocol with one settings block per protocol. It also sets how senders map to users,
 * either one existing user or newly created users with pin, balance, quota and auto-delete
 * options.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.MailPrint
{
    public interface IMailPrint
    {
        OID Oid { get; }

        string Name { get; set; }

        int MinImageSize { get; set; }

        int MaxMailSize { get; set; }

        bool PrintBody { get; set; }

        bool Notification { get; set; }

        bool SendPin { get; set; }

        string SecurityToken { get; set; }

        OID QueueId { get; set; }

        bool Enabled { get; set; }

        int ErrorCount { get; set; }

        MailPrintUserType Type { get; set; }

        /// <summary>
        /// Protocol sits beside four settings objects, Pop3, Imap, Exchange and ExchangeOnline, and
        /// all four are exposed at once through getters only.
        /// </summary>
        MailPrintProtocol Protocol { get; set; }

        IPop3Setting Pop3 { get; }

        IImapSetting Imap { get; }

        IExchangeSetting Exchange { get; }

        IExchangeOnlineSetting ExchangeOnline { get; }

        bool UseExistingUser { get; set; }

        bool CreateNewUser { get; set; }

        OID UserID { get; set; }

        int PinLength { get; set; }

        string AnonymUserAccType { get; set; }

        int StartBalance { get; set; }

        int QuotaPages { get; set; }

        bool AutoDeleteUser { get; set; }

        int AutoDeleteDays { get; set; }

        int AutoDeleteHours { get; set; }

        bool AllowMobilePinLogin { get; set; }

        string LastErrorMessage { get; set; }
    }
}
