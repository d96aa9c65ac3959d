/*
 * Five levels, Verbose = 0 through Error = 4, implicitly numbered.
 */
namespace quaravan.ToolBox.Misc
{
    public enum LogLevelType
    {
        Verbose,
        Debug,
        Info,
        Warning,
        Error
    }
}
