/*
 * Two explicitly numbered creator kinds, Winspool = 0 and Upload = 1.
 */
namespace quaravan.ToolBox.Misc
{
    public enum FeedbackCreatorType
    {
        Winspool = 0,
        Upload = 1,
    }
}
