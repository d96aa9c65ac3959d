/*
 * Holds a user's integer balance value, its limit and warning settings, a flag for UseEbxPrices
 * and per-user prices. ToCurrencyString takes a flag for the currency symbol.
 */
namespace quaravan.Core.DB.NestedBson
{
    public interface IBalance
    {
        int Value { get; set; }
        int Limit { get; set; }
        bool Warning { get; set; }
        int WarnLimit { get; set; }
        bool HasAlreadyWarned { get; set; }
        bool UseEbxPrices { get; set; }
        IPrices Prices { get; }

        string ToCurrencyString(bool useCurrencySymbol);
    }
}
