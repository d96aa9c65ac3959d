/*
 * Store = 0 and NotToStore = 1; the zero default is Store.
 */
namespace quaravan.ToolBox.Misc
{
    public enum LogDataPrivacy
    {
        Store = 0,
        NotToStore = 1,
    }
}
