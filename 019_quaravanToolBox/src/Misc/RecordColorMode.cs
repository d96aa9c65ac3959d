/*
 * Explicit modes 0 to 7, with Unknown = 0 as the zero default and ErasableBlue = 7 last.
 */
namespace quaravan.ToolBox.Misc
{
    public enum RecordColorMode
    {
        Unknown = 0,
        GrayScale4bit = 1,
        GrayScale8bit = 2,
        Monochrome = 3,
        MonoColor = 4,
        TwinColor = 5,
        FullColor = 6,
        ErasableBlue = 7
    }
}
