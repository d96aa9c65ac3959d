/*
 * Holds an SNMP value as a string of hex digits and converts it on demand to int, long or ASCII
 * text. Empty is the shared result for a missing or unreadable reply.
 */
using System;
using System.Globalization;
using System.Text;

namespace quaravan.ToolBox.Misc.Snmp
{
    public class SnmpResult
    {
        private readonly string hexResult;

        public static readonly SnmpResult Empty = new SnmpResult(string.Empty);

        public SnmpResult(string hexValue)
        {
            if (hexValue == null)
            {
                hexValue = string.Empty;
            }

            // Null becomes empty and dashes are removed, so 01-2C is stored as 012C.
            hexResult = hexValue.Replace("-", "");
        }

        public string AsHex()
        {
            return hexResult;
        }

        public int AsInt(int defaultValue = 0)
        {
            int result;
            // Parses unsigned hex: 012C gives 300 and FFFFFFFF gives -1. Empty text, or a value
            // needing more than 32 bits, returns defaultValue.
            if (int.TryParse(hexResult, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            return defaultValue;
        }

        public long AsLong(long defaultValue = 0L)
        {
            long result;
            if (long.TryParse(hexResult, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            return defaultValue;
        }

        public string AsString()
        {
            // Each pair of hex digits becomes one byte, so 4869 gives Hi. An odd final digit is
            // dropped, and empty text gives an empty string.
            var bytes = new byte[hexResult.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hexResult.Substring(i * 2, 2), 16);
            }

            return Encoding.ASCII.GetString(bytes);
        }
    }
}
