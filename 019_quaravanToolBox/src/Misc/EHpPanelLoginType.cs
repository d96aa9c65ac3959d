/*
 * Panel login types numbered 0 to 2; Embedded is 0 and the default.
 */
namespace quaravan.ToolBox.Misc
{
    public enum EHpPanelLoginType
    {
        Embedded = 0,
        Smartone = 1,
        NFCPassiveAuthentication = 2
    }
}
