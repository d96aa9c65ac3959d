/*
 * Parses a command-line style string of dash options into a dictionary keyed by EPrintKey.
 * Whitespace is normalised first, options are then matched by regex, and each key and value goes
 * through the IsValid checks. Only options that pass reach the result, and an empty string gives
 * an empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace quaravan.ToolBox.Misc
{
    public class StringArgumentsParser
    {
        public enum EPrintKey
        {
            Unknown,
            P,
            T,
            D,
            Cp,
            Bw
        }

        private static bool IsValidKey(string key, out EPrintKey ePrintKey)
        {
            return Enum.TryParse(key.Replace("-", ""), true, out ePrintKey);
        }

        /// <summary>
        /// Bw is the only key that needs no value; its presence alone records "true".
        /// </summary>
        private static bool IsValidSingleKey(EPrintKey printKey)
        {
            if (printKey == EPrintKey.Bw)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// P, T and D accept any non-empty value, Cp needs a positive integer, and Bw needs true or
        /// false in any case. Unknown never accepts a value.
        /// </summary>
        private static bool IsValidValueForKey(EPrintKey printKey, string value)
        {
            switch (printKey)
            {
                case EPrintKey.P:
                    return !string.IsNullOrEmpty(value);
                case EPrintKey.T:
                    return !string.IsNullOrEmpty(value);
                case EPrintKey.D:
                    return !string.IsNullOrEmpty(value);
                case EPrintKey.Cp:
                    int num;
                    return int.TryParse(value, out num) && num > 0;
                case EPrintKey.Bw:
                    bool flag;
                    return bool.TryParse(value, out flag);
                default:
                    return false;
            }
        }

        /// <summary>
        /// A null input makes the first Regex.Replace throw ArgumentNullException.
        /// </summary>
        public static Dictionary<EPrintKey, string> GetFlagsFromString(string input)
        {
            var dictionary = new Dictionary<EPrintKey, string>();
            // Runs of whitespace shrink to one space, then the space before each dash is removed:
            // "-p A   -cp 2" becomes "-p A-cp 2".
            var repeatedWhitespace = new Regex("[\\s]{2,}");
            input = repeatedWhitespace.Replace(input, " ");
            var spaceBeforeDash = new Regex("\\s-");
            input = spaceBeforeDash.Replace(input, "-");
            // A match is a dash and a word, optionally followed by one space and a word. Values
            // stop at the first character outside \w, so -p my.pdf keeps only my.
            foreach (Match match in Regex.Matches(input, "(-[\\w]{1,}\\s{1}[\\w]{0,})|(-[\\w]{1,})"))
            {
                var keyAndValue = match.ToString().Split(new[] { ' ' }).ToList();
                EPrintKey ePrintKey;
                // Keys are compared without dashes and ignoring case, so -CP and -cp both give Cp;
                // unknown keys are skipped.
                if (keyAndValue.Count <= 0 || !IsValidKey(keyAndValue[0], out ePrintKey))
                {
                    continue;
                }

                if (!dictionary.ContainsKey(ePrintKey) && IsValidSingleKey(ePrintKey))
                {
                    dictionary.Add(ePrintKey, "true");
                }

                // A later valid value replaces an earlier one, while an invalid value leaves the
                // entry as it was. Example: "-p A -cp 0 -bw false" gives P=A and Bw=false, with no
                // Cp.
                if (keyAndValue.Count == 2 && IsValidValueForKey(ePrintKey, keyAndValue[1]))
                {
                    if (dictionary.ContainsKey(ePrintKey))
                    {
                        dictionary[ePrintKey] = keyAndValue[1];
                    }
                    else
                    {
                        dictionary.Add(ePrintKey, keyAndValue[1]);
                    }
                }
            }

            return dictionary;
        }
    }
}
