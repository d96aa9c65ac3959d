/*
 * Http = 0 and Https = 1; the zero default is Http.
 */
namespace quaravan.ToolBox.Misc
{
    public enum UriScheme
    {
        Http = 0,
        Https = 1,
    }
}
