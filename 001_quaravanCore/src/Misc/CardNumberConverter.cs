/*
 * Turns a raw card reader string into the card ID used for lookup, driven by a card profile. Both
 * public methods apply the same steps in the same order: cut characters at the front, cut at the
 * rear, keep a leading length, reverse character pairs, convert between hex text and ASCII or
 * decimal, and change case. PrepareCardID returns the result and logs each step under the reader's
 * IP or serial. PrepareTestData returns hex dumps of every intermediate value as JSON so a profile
 * can be checked. A step that throws leaves the value as it was, and the remaining steps still
 * run.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;
using quaravan.Core.DB;
using quaravan.Core.Log;
using quaravan.ToolBox.Misc;

namespace quaravan.Core.Misc
{
    internal class CardNumberConverter
    {
        private ICardProfile profile;

        public CardNumberConverter(ICardProfile profile)
        {
            this.profile = profile;
        }

        public String PrepareCardID(String ipOrSerial, String card)
        {
            var log = new List<string>();
            log.Add("input > '" + card + "'");

            // Each step runs only when its profile setting is active. Every change is appended to
            // log, which is written once at the end.
            if (profile.SkipFront > 0)
            {
                card = SkipAtFront(card, profile.SkipFront);
                log.Add("  frontskip '" + profile.SkipFront + "' > '" + card + "'");
            }

            if (profile.SkipRear > 0)
            {
                card = SkipAtRear(card, profile.SkipRear);
                log.Add("  rearskip '" + profile.SkipRear + "' > '" + card + "'");
            }

            if (profile.DataLength > 0)
            {
                card = TakeData(card, profile.DataLength);
                log.Add("  data length '" + profile.DataLength + "' > '" + card + "'");
            }

            if (profile.Reverse)
            {
                // Reverse, ASCII and decimal conversion can throw on odd-length or overlong input.
                // The error is logged and card keeps its previous value, so later steps still run.
                try
                {
                    card = DoReverse(card);
                    log.Add("  reverse > '" + card + "'");
                }
                catch (Exception e)
                {
                    log.Add("  can't reverse '" + card + "': " + e.Message);
                }
            }

            if (profile.Converter == CardProfileConvertType.ToAscii)
            {
                try
                {
                    card = ConvertToAscii(card);
                    log.Add("  to ASCII > '" + card + "'");
                }
                catch (Exception e)
                {
                    log.Add("  can't convert '" + card + "' to ASCII: " + e.Message);
                }
            }
            else if (profile.Converter == CardProfileConvertType.ToHex)
            {
                card = ConvertToHex(card);
                log.Add("  to HEX > '" + card + "'");
            }
            else if (profile.Converter == CardProfileConvertType.ToDecimal)
            {
                try
                {
                    card = ConvertToDecimal(card);
                    log.Add("  to decimal > '" + card + "'");
                }
                catch (Exception e)
                {
                    log.Add("  can't convert '" + card + "' to decimal: " + e.Message);
                }
            }

            // Any other formatter value leaves the case unchanged.
            if (profile.Formater == CardProfileFormatType.LowerCase)
            {
                card = card.ToLower();
                log.Add("  to lower case > '" + card + "'");
            }
            else if (profile.Formater == CardProfileFormatType.UpperCase)
            {
                card = card.ToUpper();
                log.Add("  to upper case > '" + card + "'");
            }
            Logger.General(nameof(PrepareCardID)).Info(ipOrSerial, log);
            return card;
        }

        /// <summary>
        /// Unlike PrepareCardID, the trimming steps are called unconditionally, but the helpers
        /// leave the string unchanged for zero or negative settings, so the outcome matches. Errors
        /// are stored under errorReverse or errorConverter, and that step's test key then shows the
        /// unchanged value.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject PrepareTestData(String card)
        {
            JObject returnValue = new JObject();

            // Location

            // Skip at front
            card = SkipAtFront(card, profile.SkipFront);
            returnValue.Add("testSkipFront", Data2hex(card));

            // Skip at rear
            card = SkipAtRear(card, profile.SkipRear);
            returnValue.Add("testSkipRear", Data2hex(card));

            // Length
            card = TakeData(card, profile.DataLength);
            returnValue.Add("testDataLength", Data2hex(card));

            // Support

            // Reverse
            try
            {
                if (profile.Reverse)
                {
                    card = DoReverse(card);
                }
            }
            catch (Exception e)
            {
                returnValue.Add("errorReverse", string.Format(Text.GetText("card.test.error.reverse"), e.Message));
            }
            returnValue.Add("testReverse", Data2hex(card));

            // Converter
            if (profile.Converter == CardProfileConvertType.ToAscii)
            {
                try
                {
                    card = ConvertToAscii(card);
                }
                catch (Exception e)
                {
                    returnValue.Add("errorConverter", string.Format(Text.GetText("card.test.error.converter"), e.Message));
                }
            }
            else if (profile.Converter == CardProfileConvertType.ToHex)
            {
                card = ConvertToHex(card);
            }
            else if (profile.Converter == CardProfileConvertType.ToDecimal)
            {
                try
                {
                    card = ConvertToDecimal(card);
                }
                catch (Exception e)
                {
                    returnValue.Add("errorConverter", string.Format(Text.GetText("card.test.error.converter"), e.Message));
                }
            }
            returnValue.Add("testConverter", Data2hex(card));

            // Format
            if (profile.Formater == CardProfileFormatType.LowerCase)
            {
                card = card.ToLower();
            }
            else if (profile.Formater == CardProfileFormatType.UpperCase)
            {
                card = card.ToUpper();
            }

            returnValue.Add("testFormater", Data2hex(card));

            return returnValue;
        }

        /// <summary>
        /// Writes each character code as at least two lowercase hex digits, so "A1" becomes "4131";
        /// codes above 0xFF yield more digits.
        /// </summary>
        private static String Data2hex(String data)
        {
            StringBuilder hex = new StringBuilder();
            foreach (char c in data)
            {
                hex.Append(string.Format("{0:x2}", (int)c));
            }
            return hex.ToString();
        }

        /// <summary>
        /// Leaves the string unchanged when skip is zero, negative, or not shorter than the string.
        /// For example, "ABCDEF" with skip 2 gives "CDEF", but with skip 6 it stays "ABCDEF".
        /// </summary>
        private static String SkipAtFront(String card, int skip)
        {
            if (skip > 0 && skip < card.Length)
            {
                card = card.Substring(skip);
            }
            return card;
        }

        /// <summary>
        /// Uses the same bounds as SkipAtFront but removes from the end: "CDEF" with skip 1 gives
        /// "CDE".
        /// </summary>
        private static String SkipAtRear(String card, int skip)
        {
            if (skip > 0 && skip < card.Length)
            {
                card = card.Substring(0, card.Length - skip);
            }
            return card;
        }

        /// <summary>
        /// Keeps the first length characters when length is positive and smaller than the string;
        /// otherwise the string is returned whole.
        /// </summary>
        private static String TakeData(String card, int length)
        {
            if (length > 0 && length < card.Length)
            {
                card = card.Substring(0, length);
            }
            return card;
        }

        /// <summary>
        /// Reverses the order of two-character groups, so "A1B2C3" becomes "C3B2A1". An odd length
        /// throws.
        /// </summary>
        private static String DoReverse(String card)
        {
            if (card.Length % 2 != 0)
            {
                throw new Exception(Text.GetText("card.error.odd.signs", Config.Language));
            }

            String card2 = "";
            for (int n = card.Length - 2; n >= 0; n -= 2)
            {
                card2 += card.Substring(n, 2);
            }
            return card2;
        }
        /// <summary>
        /// Reads each pair of hex digits as one character code, so "4142" becomes "AB". An odd
        /// length throws, and a pair that is not hex makes Convert.ToInt32 throw.
        /// </summary>
        private static String ConvertToAscii(String card)
        {
            StringBuilder buf = new StringBuilder();
            if (card.Length % 2 != 0)
            {
                throw new Exception(Text.GetText("card.error.odd.signs", Config.Language));
            }
            for (int n = 0; n < card.Length; n += 2)
            {
                int cc = Convert.ToInt32(card.Substring(n, 2), 16);
                buf.Append((char)cc);
            }
            return buf.ToString();
        }
        /// <summary>
        /// Inverse of ConvertToAscii: "AB" becomes "4142".
        /// </summary>
        private static String ConvertToHex(String card)
        {
            StringBuilder hex = new StringBuilder();
            foreach (char c in card)
            {
                hex.Append(string.Format("{0:x2}", (int)c));
            }
            return hex.ToString();
        }
        /// <summary>
        /// Parses the whole string as hexadecimal, so "FF" gives "255". More than 15 digits are
        /// refused, which keeps the value below the signed 64-bit limit. Empty input yields empty
        /// output, and non-hex characters make Convert.ToInt64 throw.
        /// </summary>
        private static String ConvertToDecimal(String card)
        {
            if (card.Length > 15)
            {
                throw new Exception(Text.GetText("card.error.too.long", Config.Language));
            }
            else if (card.Length <= 0)
            {
                return "";
            }
            else
            {
                return Convert.ToInt64(card, 16).ToString();
            }
        }
    }
}
