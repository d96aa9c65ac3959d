using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Extension methods on text, JSON, enums and sequences used throughout the programs.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The first n characters; a shorter text is returned unchanged.
        /// </summary>
        public static string Leading(this string text, int n)
        {
            if (text == null || text.Length <= n)
            {
                return text;
            }
            return text.Substring(0, n);
        }

        /// <summary>
        /// Same as Leading: the text cut to at most maxLength characters.
        /// </summary>
        public static string Truncate(this string text, int maxLength)
        {
            return Leading(text, maxLength);
        }

        /// <summary>
        /// Replaces only the first occurrence of oldValue.
        /// </summary>
        public static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            var index = text.IndexOf(oldValue, StringComparison.Ordinal);
            if (index < 0)
            {
                return text;
            }
            return text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
        }

        public static string FirstCharacterToLower(this string text)
        {
            if (string.IsNullOrEmpty(text) || char.IsLower(text[0]))
            {
                return text;
            }
            return char.ToLowerInvariant(text[0]) + text.Substring(1);
        }

        public static string FormatString(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static bool Contains(this string text, string value, StringComparison comparison)
        {
            return text.IndexOf(value, comparison) >= 0;
        }

        /// <summary>
        /// The enum value named by the text (name or number, any case), or default(T).
        /// </summary>
        public static T Parse<T>(this string value) where T : struct
        {
            return EnumUtil.Parse<T>(value);
        }

        public static T Parse<T>(this string value, T defaultValue) where T : struct
        {
            return EnumUtil.Parse(value, defaultValue);
        }

        public static T TryParse<T>(this string value, T defaultValue) where T : struct
        {
            return EnumUtil.Parse(value, defaultValue);
        }

        /// <summary>
        /// True for the colour modes that print with colour toner or ink.
        /// </summary>
        public static bool HasColor(this RecordColorMode mode)
        {
            return mode == RecordColorMode.MonoColor || mode == RecordColorMode.TwinColor || mode == RecordColorMode.FullColor || mode == RecordColorMode.ErasableBlue;
        }

        /// <summary>
        /// The value of the key as text, or null when the key is missing.
        /// </summary>
        public static string GetStringValue(this JObject json, string key)
        {
            var token = json[key];
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            return token.Type == JTokenType.String ? (string)token : token.ToString();
        }

        /// <summary>
        /// Adds the value, or replaces the one stored under the key.
        /// </summary>
        public static void Set(this JObject json, string key, JToken value)
        {
            json[key] = value;
        }

        public static Map<TKey, TValue> ToMap<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            var map = new Map<TKey, TValue>();
            foreach (var pair in pairs)
            {
                map[pair.Key] = pair.Value;
            }
            return map;
        }

        public static Map<TKey, TValue> ToMap<T, TKey, TValue>(this IEnumerable<T> items, Func<T, TKey> keySelector, Func<T, TValue> valueSelector)
        {
            var map = new Map<TKey, TValue>();
            foreach (var item in items)
            {
                map[keySelector(item)] = valueSelector(item);
            }
            return map;
        }

        public static Map ToMap(this IEnumerable<KeyValuePair<string, string>> pairs, Func<KeyValuePair<string, string>, string> keySelector, Func<KeyValuePair<string, string>, string> valueSelector)
        {
            var map = new Map();
            foreach (var item in pairs)
            {
                map[keySelector(item)] = valueSelector(item);
            }
            return map;
        }

        public static IEnumerable<T> ConcatEvenIfNull<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return (first ?? Enumerable.Empty<T>()).Concat(second ?? Enumerable.Empty<T>());
        }

        public static IEnumerable<(TFirst, TSecond)> Zip<TFirst, TSecond>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second)
        {
            return first.Zip(second, (a, b) => (a, b));
        }

        public static IEnumerable<(T1, T2, T3, T4)> Zip<T1, T2, T3, T4>(this IEnumerable<T1> first, IEnumerable<T2> second, IEnumerable<T3> third, IEnumerable<T4> fourth)
        {
            return first.Zip(second, (a, b) => (a, b)).Zip(third, (ab, c) => (ab, c)).Zip(fourth, (abc, d) => (abc.ab.a, abc.ab.b, abc.c, d));
        }
    }
}
