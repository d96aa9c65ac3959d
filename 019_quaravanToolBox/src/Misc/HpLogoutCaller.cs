/*
 * Seven logout call sources, implicitly numbered 0 to 6 in order.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpLogoutCaller
    {
        Card,
        SmartOne,
        SignoutNotification,
        Management,
        HpSessionCleaner,
        QuaravanServerRestart,
        SERVER
    }
}
