/*
 * Implicitly numbered 0 to 26; each _Quota member sits exactly 13 after its base, e.g. CopyA3 = 0
 * and CopyA3_Quota = 13, PlotterUnitPrice = 12 and PlotterUnitPrice_Quota = 25, with no_printing =
 * 26 last, so inserting a member breaks that spacing.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PriceType
    {
        CopyA3,
        CopyA4,
        CopyA3Color,
        CopyA4Color,
        PrintA3,
        PrintA4,
        PrintA3Color,
        PrintA4Color,
        ReceiveFax,
        SendFax,
        Scan4Mail,
        Scan4Net,
        PlotterUnitPrice,
        CopyA3_Quota,
        CopyA4_Quota,
        CopyA3Color_Quota,
        CopyA4Color_Quota,
        PrintA3_Quota,
        PrintA4_Quota,
        PrintA3Color_Quota,
        PrintA4Color_Quota,
        ReceiveFax_Quota,
        SendFax_Quota,
        Scan4Mail_Quota,
        Scan4Net_Quota,
        PlotterUnitPrice_Quota,
        no_printing
    }
}
