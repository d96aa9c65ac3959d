/*
 * Turns a port string into an integer and rejects values outside 1 to 65535, putting the offending
 * value and the allowed range into a localized message.
 */
using System;
using quaravan.Core.App;
using quaravan.Core.Misc;

namespace quaravan.WebServer.Misc
{
    /// <summary>
    /// Static wrapper class for communicating web port information
    /// </summary>
    public static class Port
    {
        private static readonly int PortMinValue = 1; /* Port Zero is not actually usable */
        /// <summary>
        /// Int16.MaxValue is 32767, so the maximum is 32767 * 2 + 1 = 65535, the highest TCP/UDP
        /// port number.
        /// </summary>
        private static readonly int PortMaxValue = Int16.MaxValue * 2 + 1;

        /// <summary>
        /// Parses a port value in a string and returns it as integer
        /// </summary>
        /// <exception cref="System.ArgumentException">The port is not within the valid port range</exception>
        public static int Parse(string value)
        {
            // Non-numeric text or a value beyond the int range makes Int32.Parse throw its own
            // exception here, before the range check runs.
            int port = Int32.Parse(value);
            if (port > PortMaxValue || port < PortMinValue)
                throw new ArgumentException(String.Format(Text.GetText("setting.port.invalid", Config.Language), value, PortMinValue, PortMaxValue));
            return port;
        }
    }
}
