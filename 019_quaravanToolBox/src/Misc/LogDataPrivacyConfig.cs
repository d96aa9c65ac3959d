/*
 * UseMFPsValue = 0 comes first, so Store is 1 here, not 0.
 */
namespace quaravan.ToolBox.Misc
{
    public enum LogDataPrivacyConfig
    {
        UseMFPsValue = 0,
        Store = 1,
        NotToStore = 2
    }
}
