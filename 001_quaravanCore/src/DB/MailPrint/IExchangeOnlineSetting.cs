/*
 * Holds the client id, tenant id, user credentials and mailbox URI for a mail print source.
 */
namespace quaravan.Core.DB.MailPrint
{
    public interface IExchangeOnlineSetting
    {
        string ClientId { get; set; }
        string TenantId { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        string MailboxUri { get; set; }
    }
}
