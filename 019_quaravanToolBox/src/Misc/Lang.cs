using Newtonsoft.Json;
using System;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// A language, held as its two-letter code ("de", "en", ...) or "auto". Converts to and from the
    /// code string; two languages are equal when their codes are equal, ignoring case. In JSON (the
    /// bridge, stored settings) a language is its code string.
    /// </summary>
    [JsonConverter(typeof(Lang.CodeConverter))]
    public sealed class Lang : IEquatable<Lang>
    {
        private readonly string code;

        public Lang(string code)
        {
            this.code = code ?? string.Empty;
        }

        public static implicit operator Lang(string code)
        {
            return code == null ? null : new Lang(code);
        }

        public static implicit operator string(Lang lang)
        {
            return lang?.code;
        }

        public bool Equals(Lang other)
        {
            return !ReferenceEquals(other, null) && string.Equals(code, other.code, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Lang);
        }

        public override int GetHashCode()
        {
            return code.ToLowerInvariant().GetHashCode();
        }

        public static bool operator ==(Lang a, Lang b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(Lang a, Lang b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            return code;
        }

        private sealed class CodeConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Lang);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.TokenType == JsonToken.Null ? null : (Lang)reader.Value?.ToString();
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(((Lang)value).code);
            }
        }
    }

    /// <summary>
    /// The languages of the product. Auto stands for the language of the machine's culture.
    /// </summary>
    public static class Languages
    {
        public static readonly Lang Auto = "auto";
        public static readonly Lang English = "en";
        public static readonly Lang Deutsch = "de";
        public static readonly Lang Spanish = "es";
        public static readonly Lang French = "fr";
        public static readonly Lang Italian = "it";
        public static readonly Lang Nederlands = "nl";
        public static readonly Lang Hungarian = "hu";
        public static readonly Lang Danish = "da";
        public static readonly Lang Estonian = "et";
        public static readonly Lang Greek = "el";
        public static readonly Lang Serbian = "sr";
        public static readonly Lang Ukrainian = "uk";
        public static readonly Lang Swedish = "sv";
        public static readonly Lang Norwegian = "no";

        /// <summary>
        /// Every concrete language (Auto is not one).
        /// </summary>
        public static Lang[] GetAll()
        {
            return new[] { Deutsch, English, Spanish, French, Italian, Nederlands, Hungarian, Danish, Estonian, Greek, Serbian, Ukrainian, Swedish, Norwegian };
        }
    }
}
