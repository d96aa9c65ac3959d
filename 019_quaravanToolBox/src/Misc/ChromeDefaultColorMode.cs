/*
 * Default color mode: black-and-white (0, the default) or color (1).
 */
namespace quaravan.ToolBox.Misc
{
    public enum ChromeDefaultColorMode
    {
        DefaultBlackAndWhite = 0,
        DefaultColor = 1
    }
}
