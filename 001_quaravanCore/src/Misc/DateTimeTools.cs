using System;
using System.Collections.Concurrent;
using System.Globalization;
using Newtonsoft.Json.Linq;
using quaravan.Core.App;

namespace quaravan.Core.Misc
{
    /// <summary>
    /// Dates and times as the settings show them (Config.DatePattern, Config.TimePattern), and the
    /// fixed forms the browser pages send ("yyyy-MM-dd", unix milliseconds).
    /// </summary>
    public static class DateTimeTools
    {
        public const string TransferDatePattern = "yyyy-MM-dd";

        /// <summary>
        /// The DateTimeFormatInfo built from the configured patterns. Small-business tenants get
        /// their own entry, registered by InitSmallBusiness.
        /// </summary>
        public static class CustomDateTimeFormatInfo
        {
            private static readonly ConcurrentDictionary<string, bool> tenants = new ConcurrentDictionary<string, bool>();

            public static void InitSmallBusiness(string uid = null)
            {
                tenants.TryAdd(uid ?? string.Empty, true);
            }

            public static DateTimeFormatInfo Get()
            {
                DateTimeFormatInfo info = (DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone();
                string datePattern = DatePattern;
                string timePattern = TimePattern;
                info.ShortDatePattern = datePattern;
                info.LongDatePattern = datePattern;
                info.ShortTimePattern = timePattern;
                info.LongTimePattern = timePattern;
                info.FullDateTimePattern = datePattern + " " + timePattern;
                return info;
            }
        }

        private static string DatePattern
        {
            get { return string.IsNullOrEmpty(Config.DatePattern) ? "dd.MM.yyyy" : Config.DatePattern; }
        }

        private static string TimePattern
        {
            get { return string.IsNullOrEmpty(Config.TimePattern) ? "HH:mm:ss" : Config.TimePattern; }
        }

        public static string ToDateString(this DateTime dateTime)
        {
            return dateTime.ToString(DatePattern, CultureInfo.InvariantCulture);
        }

        public static string ToTimeString(this DateTime dateTime)
        {
            return dateTime.ToString(TimePattern, CultureInfo.InvariantCulture);
        }

        public static string ToDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToString(DatePattern + " " + TimePattern, CultureInfo.InvariantCulture);
        }

        public static bool TryParseTransferDate(string value, out DateTime dateTime)
        {
            return DateTime.TryParseExact(value, TransferDatePattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);
        }

        /// <summary>
        /// Milliseconds since 1970 (UTC), as a browser's Date gives them, in local time.
        /// </summary>
        public static DateTime ConvertFromUnixString(string value)
        {
            long milliseconds;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out milliseconds))
            {
                double d;
                if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return DateTime.MinValue;
                }
                milliseconds = (long)d;
            }
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
        }

        public static string ConvertToIsoDateTimeString(DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The patterns for the web date picker, in its notation (dd, mm, yyyy).
        /// </summary>
        public static JObject GetCalendarConfig()
        {
            return new JObject
            {
                { "dateFormat", DatePattern.Replace("M", "m") },
                { "timeFormat", TimePattern },
                { "transferFormat", TransferDatePattern.Replace("M", "m") },
                { "weekStart", 1 }
            };
        }
    }
}
