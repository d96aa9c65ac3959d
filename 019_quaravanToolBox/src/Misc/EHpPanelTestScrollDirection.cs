/*
 * Scroll directions Up, Down, Left and Right, numbered 0 to 3 in that order.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EHpPanelTestScrollDirection
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3
    }
}
