/*
 * Three explicit severities: INFO = 0, WARNING = 1, ERROR = 2.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpMessageType
    {
        INFO = 0,
        WARNING = 1,
        ERROR = 2
    }
}
