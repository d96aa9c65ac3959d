/*
 * Explicit values Scan = 0 and Copy = 1; the zero default is Scan.
 */
namespace quaravan.ToolBox.Misc
{
    public enum FeedbackJobType
    {
        Scan = 0,
        Copy = 1,
    }
}
