/*
 * Explicit creator sources 0 to 7, with UNKNOWN = 0 as the zero default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum UserCreatorType
    {
        UNKNOWN = 0,
        IMPORT = 1,
        INTERNAL = 2,
        MAIL_PRINT = 3,
        POPUP = 4,
        USER_PORTAL = 5,
        CHROME_INTERNAL = 6,
        CHROME_EXTERNAL = 7,
    }
}
