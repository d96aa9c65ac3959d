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

        private static bool IsValidSingleKey(EPrintKey printKey)
        {
            if (printKey == EPrintKey.Bw)
            {
                return true;
            }

            return false;
        }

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

        public static Dictionary<EPrintKey, string> GetFlagsFromString(string input)
        {
            var dictionary = new Dictionary<EPrintKey, string>();
            var regex = new Regex("[\\s]{2,}");
            input = regex.Replace(input, " ");
            var regex2 = new Regex("\\s-");
            input = regex2.Replace(input, "-");
            foreach (Match match in Regex.Matches(input, "(-[\\w]{1,}\\s{1}[\\w]{0,})|(-[\\w]{1,})"))
            {
                var list = match.ToString().Split(new[] { ' ' }).ToList();
                EPrintKey ePrintKey;
                if (list.Count <= 0 || !IsValidKey(list[0], out ePrintKey))
                {
                    continue;
                }

                if (!dictionary.ContainsKey(ePrintKey) && IsValidSingleKey(ePrintKey))
                {
                    dictionary.Add(ePrintKey, "true");
                }

                if (list.Count == 2 && IsValidValueForKey(ePrintKey, list[1]))
                {
                    if (dictionary.ContainsKey(ePrintKey))
                    {
                        dictionary[ePrintKey] = list[1];
                    }
                    else
                    {
                        dictionary.Add(ePrintKey, list[1]);
                    }
                }
            }

            return dictionary;
        }
    }
}
