/*
 * Display themes: DARK is 0 and therefore the default; BRIGHT is 1.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EbnDisplayMode 
    {
        DARK = 0,
        BRIGHT = 1
    }
}
