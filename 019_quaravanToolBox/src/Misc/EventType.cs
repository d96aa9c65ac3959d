/*
 * Three severities, Info = 0 through Error = 2; the zero default is Info.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EventType
    {
        Info,
        Warning,
        Error
    }
}
