/*
 * Holds the POP3 host, port, credentials and SSL flag, in the same shape as IImapSetting.
 */
namespace quaravan.Core.DB.MailPrint
{
    public interface IPop3Setting
    {
        string Hostname { get; set; }
        int Port { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        bool Ssl { get; set; }
    }
}
