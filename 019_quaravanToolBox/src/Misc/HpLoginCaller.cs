/*
 * Four login call sources, implicitly numbered 0 to 3 in order.
 */
namespace quaravan.ToolBox.Misc
{
    public enum HpLoginCaller
    {
        Card,
        SmartOne,
        AjaxLogin,
        CardSelfAssignment
    }
}
