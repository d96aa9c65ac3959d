/*
 * Panel login methods: username and password (0), PIN (1) or card (2).
 */
namespace quaravan.ToolBox.Misc
{
    public enum EHpPanelLoginMethod
    {
        UsernamePassword = 0,
        Pin = 1,
        Card = 2
    }
}
