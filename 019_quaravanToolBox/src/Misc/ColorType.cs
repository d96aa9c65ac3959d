/*
 * Color categories: All, Color, Mono and ErasableBlue, numbered 0 to 3.
 */
namespace quaravan.ToolBox.Misc
{
    public enum ColorType
    {
        All = 0,
        Color = 1,
        Mono = 2,
        ErasableBlue = 3
    }
}
