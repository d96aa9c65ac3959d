/*
 * Twenty-four three-letter currency codes, implicitly numbered 0 to 23, with USD = 0 as the zero
 * default; inserting one shifts every later value.
 */
namespace quaravan.ToolBox.Misc
{
    public enum PayPalCurrency
    {
        USD,
        EUR,
        AUD,
        BRL,
        CAD,
        CZK,
        DKK,
        HKD,
        HUF,
        ILS,
        JPY,
        MYR,
        MXN,
        TWD,
        NZD,
        NOK,
        PHP,
        PLN,
        GBP,
        RUB,
        SGD,
        SEK,
        CHF,
        THB,
    }
}
