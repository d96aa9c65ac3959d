/*
 * Holds the EWS URL, user name, password and domain for mail access.
 */
namespace quaravan.Core.DB.MailPrint
{
    public interface IExchangeSetting
    {
        string EwsUrl { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        string Domain { get; set; }
    }
}
