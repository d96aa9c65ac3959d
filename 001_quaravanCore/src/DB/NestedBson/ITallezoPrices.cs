/*
 * Holds eight numbered price lines of type PriceType, which GetAllPriceLines returns as a map
 * keyed by string.
 */
using quaravan.ToolBox.Misc;

namespace quaravan.Core.DB.NestedBson
{
    public interface ITallezoPrices
    {
        PriceType Line1 { get; set; }
        PriceType Line2 { get; set; }
        PriceType Line3 { get; set; }
        PriceType Line4 { get; set; }
        PriceType Line5 { get; set; }
        PriceType Line6 { get; set; }
        PriceType Line7 { get; set; }
        PriceType Line8 { get; set; }

        Map<string, PriceType> GetAllPriceLines();
    }
}
