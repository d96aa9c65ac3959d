/*
 * Holds the IMAP host, port, credentials and SSL flag for a mail print source.
 */
namespace quaravan.Core.DB.MailPrint
{
    public interface IImapSetting
    {
        string Hostname { get; set; }
        int Port { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        bool Ssl { get; set; }
    }
}
