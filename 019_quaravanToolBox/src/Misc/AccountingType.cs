/*
 * Accounting modes: Off (0), or counting by SNMP, click or print.
 */
namespace quaravan.ToolBox.Misc
{
    public enum AccountingType
    {
        Off = 0,
        Snmp = 1,
        Click = 2,
        Print = 3,
    }
}
