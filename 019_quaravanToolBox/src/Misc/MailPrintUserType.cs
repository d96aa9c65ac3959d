/*
 * Single member KNOWN_USERS = 0, which is also the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum MailPrintUserType
    {
        KNOWN_USERS = 0,
    }
}
