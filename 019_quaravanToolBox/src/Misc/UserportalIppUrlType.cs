/*
 * Both = 2 is a value of its own, not Internal | External, which would be 1.
 */
namespace quaravan.ToolBox.Misc
{
    public enum UserportalIppUrlType
    {
        Internal = 0,
        External = 1,
        Both = 2,
    }
}
