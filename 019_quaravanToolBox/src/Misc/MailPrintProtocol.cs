/*
 * Explicit protocol values 0 to 4, with UNKNOWN = 0 as the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum MailPrintProtocol
    {
        UNKNOWN = 0,
        POP3 = 1,
        IMAP = 2,
        EXCHANGE = 3,
        EXCHANGE_ONLINE = 4,
    }
}
