/*
 * Turns a price string from a request into an integer count of minor currency units. With currency
 * formatting off, the text goes straight to int.Parse. With it on, the trimmed text must be an
 * unsigned amount, optionally wrapped in parentheses or carrying a leading or trailing minus. The
 * digits are then scaled to Config.CurrencyDigitsAfterDecimal and negated only when the sign form
 * matches the configured negative pattern. Any other input raises a FormatException with a
 * localized message.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using quaravan.Core.App;

namespace quaravan.Core.Misc.Currency {
    internal sealed class CurrencyParser {
        /// <summary>
        /// Indexed by Config.CurrencyNegativePattern, so only indexes 0 to 15 are valid. Each entry
        /// matches a sign form with the currency symbol left out.
        /// </summary>
        private static readonly string[] NegativePatternWithoutSymbol = new string[] { @"\([0-9]+\)", @"\-[0-9]+", @"\-[0-9]+", @"[0-9]+\-", @"\([0-9]+\)", @"\-[0-9]+", @"[0-9]+\-", @"[0-9]+\-", @"\-[0-9]+", @"\-[0-9]+", @"[0-9]+\-", @"[0-9]+\-", @"\-[0-9]+", @"[0-9]+\-", @"\([0-9]+\)", @"\([0-9]+\)" };
        public static int ParseFromRequest(string value, bool useCurrencyFormat) {
            var price = 0;
            if (useCurrencyFormat) {
                var dSymbol = Config.CurrencyDecimalSymbol;
                var candidate = value.Trim();
                var validValuePattern = "([0-9]*" + Regex.Escape(Config.CurrencyDecimalSymbol) + "[0-9]+)|([0-9]+" + Regex.Escape(Config.CurrencyDecimalSymbol) + "[0-9]*)|([0-9]+)";
                var regex = new Regex(@"(^\((#)\)$)|(^\-(#)$)|(^(#)\-$)|(^(#)$)".Replace("#", validValuePattern));
                if (regex.Match(candidate).Success) {
                    var regexDigit = new Regex("([0-9]*" + Regex.Escape(Config.CurrencyDecimalSymbol) + "[0-9]+)|([0-9]+" + Regex.Escape(Config.CurrencyDecimalSymbol) + "[0-9]*)|(^[0-9]+$)");
                    // Parentheses and minus signs are stripped first, so the digit regex sees only
                    // the bare amount.
                    price = ParseInt(regexDigit.Match(candidate.Replace("(", "").Replace(")", "").Replace("-", "")).Value, Config.CurrencyDecimalSymbol, Config.CurrencyDigitsAfterDecimal);
                    var regexAfterCurrencyFormat = new Regex("[^0-9]+");
                    // After the decimal symbol is removed, any remaining non-digit must be a sign
                    // character that the validating regex let through.
                    if (regexAfterCurrencyFormat.Match(candidate.Replace(Config.CurrencyDecimalSymbol, "")).Success) {
                        if (HasNegativePattern(candidate.Replace(Config.CurrencyDecimalSymbol, ""), Config.CurrencyNegativePattern)) {
                            price = price * -1;
                        } else {
                            throw new FormatException(string.Format(Text.GetText("general.currency.parse.error", Config.Language), value));
                        }
                    }
                } else {
                    throw new FormatException(string.Format(Text.GetText("general.currency.parse.error", Config.Language), value));
                }
            } else {
                price = int.Parse(value);
            }

            return price;
        }

        private static bool HasNegativePattern(string negativeCandidate, int negativePatternIndex) {
            var regex = new Regex(NegativePatternWithoutSymbol[negativePatternIndex]);
            return regex.IsMatch(negativeCandidate);
        }

        /// <summary>
        /// Pads or cuts the fraction to decimalDigits and then drops the symbol. For example, with
        /// "." and 2 digits, "12.3" becomes "1230", "12.345" becomes "1234" (cut, not rounded), and
        /// "5" becomes "500".
        /// </summary>
        private static int ParseInt(string validValueString, string decimalSymbol, int decimalDigits) {
            var price = string.Empty;
            var index = validValueString.IndexOf(decimalSymbol);
            if (index > -1) {
                var decimalCount = validValueString.Length - index - 1;
                var diff = decimalDigits - decimalCount;
                if (diff < 0) {
                    price = validValueString.Substring(0, validValueString.Length + diff);
                } else {
                    price = validValueString + new StringBuilder().Append('0', diff).ToString();
                }

                price = price.Replace(decimalSymbol, "");
            } else {
                price = validValueString + new StringBuilder().Append('0', decimalDigits).ToString();
            }

            return int.Parse(price);
        }
    }
}
