using System.Collections.Generic;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// A dictionary that reads a missing key as the default value instead of throwing.
    /// </summary>
    public class Map<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public Map()
        {
        }

        public Map(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }

        /// <summary>
        /// The value of the key, or default when the key is missing. Setting adds or replaces.
        /// </summary>
        public new TValue this[TKey key]
        {
            get { return TryGetValue(key, out var value) ? value : default(TValue); }
            set { base[key] = value; }
        }

        /// <summary>
        /// Adds the value, or replaces the one stored under the key.
        /// </summary>
        public void Put(TKey key, TValue value)
        {
            base[key] = value;
        }

        public TValue Get(TKey key, TValue defaultValue = default(TValue))
        {
            return TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// The value as text; a missing key or a null value reads as an empty string.
        /// </summary>
        public string GetStringValue(TKey key)
        {
            return TryGetValue(key, out var value) && value != null ? value.ToString() : string.Empty;
        }
    }

    /// <summary>
    /// A map of text to text (web request arguments).
    /// </summary>
    public class Map : Map<string, string>
    {
        public Map()
        {
        }

        public Map(IDictionary<string, string> dictionary) : base(dictionary)
        {
        }
    }
}
