/*
 * How a card assignment is confirmed: username and password (0) or PIN (1).
 */
namespace quaravan.ToolBox.Misc
{
    public enum EHpPanelCardAssignmentConfirmMethod
    {
        UsernamePassword = 0,
        Pin = 1
    }
}
