/*
 * Currency choices; KONTINGENT (3) sits alongside CHF, DOLLAR and EURO.
 */
namespace quaravan.ToolBox.Misc
{
    public enum CurrencyTallezo
    {
        CHF = 0,
        DOLLAR = 1,
        EURO = 2,
        KONTINGENT = 3
    }
}
