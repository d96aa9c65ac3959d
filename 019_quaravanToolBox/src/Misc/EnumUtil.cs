using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Reads enum values from their stored text (name or number, any case).
    /// </summary>
    public static class EnumUtil
    {
        /// <summary>
        /// The value named by the text, or default(T) when the text is empty or names no value.
        /// </summary>
        public static T Parse<T>(string value) where T : struct
        {
            return Parse(value, default(T));
        }

        /// <summary>
        /// The value named by the text (a flags enum: its names joined by commas), or defaultValue when the text is empty or names no value.
        /// </summary>
        public static T Parse<T>(string value, T defaultValue) where T : struct
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }
            T result;
            if (Enum.TryParse(value.Trim(), true, out result) && (Enum.IsDefined(typeof(T), result) || typeof(T).IsDefined(typeof(FlagsAttribute), false)))
            {
                return result;
            }
            return defaultValue;
        }

        public static List<T> GetValues<T>() where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToList();
        }
    }
}
