/*
 * Names four choices, implicitly numbered 0 to 3 in declaration order.
 */
namespace quaravan.ToolBox.Misc
{
    public enum DalvoViaFunctions
    {
        Copy, Print, CopyPrint, HIDE
    }
}
