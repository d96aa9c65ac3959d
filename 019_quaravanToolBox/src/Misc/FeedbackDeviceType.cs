/*
 * Explicit values Mfp = 0 and Printer = 1; the zero default is Mfp.
 */
namespace quaravan.ToolBox.Misc
{
    public enum FeedbackDeviceType
    {
        Mfp = 0,
        Printer = 1,
    }
}
