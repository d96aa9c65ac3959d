using System;
using System.Globalization;
using quaravan.Core.App;

namespace quaravan.Core.Misc.Currency
{
    /// <summary>
    /// Shows an amount kept in minor units (cents) as the settings want it: with the currency
    /// format (Config.CurrencySymbol, CurrencyDecimalSymbol, CurrencyDigitsAfterDecimal and the
    /// .NET currency patterns CurrencyPositivePattern 0-3, CurrencyNegativePattern 0-15), or as the
    /// plain number. The inverse of CurrencyParser.
    /// </summary>
    public sealed class CurrencyBuilder
    {
        private static readonly string[] PositivePatterns = { "$n", "n$", "$ n", "n $" };
        private static readonly string[] NegativePatterns = { "($n)", "-$n", "$-n", "$n-", "(n$)", "-n$", "n-$", "n$-", "-n $", "-$ n", "n $-", "$ n-", "$ -n", "n- $", "($ n)", "(n $)" };

        public string Create(long value)
        {
            return Create(value, Config.CurrencyFormatUsage, true);
        }

        public string Create(long value, bool useCurrencySymbol)
        {
            return Create(value, Config.CurrencyFormatUsage, useCurrencySymbol);
        }

        public string Create(long value, bool currencyFormatUsage, bool useCurrencySymbol)
        {
            if (!currencyFormatUsage)
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }
            int digits = Math.Max(0, Config.CurrencyDigitsAfterDecimal);
            decimal amount = value / (decimal)Math.Pow(10, digits);
            NumberFormatInfo format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            format.CurrencySymbol = useCurrencySymbol ? Config.CurrencySymbol ?? string.Empty : string.Empty;
            format.CurrencyDecimalSeparator = string.IsNullOrEmpty(Config.CurrencyDecimalSymbol) ? "." : Config.CurrencyDecimalSymbol;
            format.CurrencyGroupSeparator = string.Empty;
            format.CurrencyDecimalDigits = digits;
            format.CurrencyPositivePattern = Clamp(Config.CurrencyPositivePattern, PositivePatterns.Length);
            format.CurrencyNegativePattern = Clamp(Config.CurrencyNegativePattern, NegativePatterns.Length);
            return amount.ToString("C", format).Trim();
        }

        /// <summary>
        /// The value and its negative, as the settings page shows them.
        /// </summary>
        public string CreatePreview(long value, bool currencyFormatUsage)
        {
            return Create(value, currencyFormatUsage, true) + " / " + Create(-value, currencyFormatUsage, true);
        }

        /// <summary>
        /// The positive pattern for the clients ("n" stands for the number, "$" for the symbol).
        /// </summary>
        public static string GetPositivePattern(bool currencyFormatUsage)
        {
            return currencyFormatUsage ? PositivePatterns[Clamp(Config.CurrencyPositivePattern, PositivePatterns.Length)] : "n";
        }

        public static string GetNegativePattern(bool currencyFormatUsage)
        {
            return currencyFormatUsage ? NegativePatterns[Clamp(Config.CurrencyNegativePattern, NegativePatterns.Length)] : "-n";
        }

        private static int Clamp(int index, int count)
        {
            return index < 0 || index >= count ? 0 : index;
        }
    }
}
