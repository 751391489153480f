using System;
using System.Collections.Generic;
using System.Globalization;

namespace game.persistence.pojo
{
    /// <summary>
    /// The scalar attributes of a record, as (id, value) string pairs in the order they were added.
    /// Numbers are kept in the invariant culture, booleans as "1"/"0", and string lists joined with
    /// LIST_SEPARATOR.
    /// A value type, so that Pojo.GetAttrs can return default (no attributes); the pairs live in a
    /// shared list, so Add both changes this value and returns it (callers use either form).
    /// </summary>
    public struct PojoSerializeAttributes
    {
        public const char LIST_SEPARATOR = '█';

        private List<KeyValuePair<string, string>> _entries;

        public PojoSerializeAttributes(int capacity)
        {
            _entries = new List<KeyValuePair<string, string>>(Math.Max(0, capacity));
        }

        /// <summary>
        /// Starts with the base record's attributes (none when baseAttrs is default).
        /// </summary>
        public PojoSerializeAttributes(int capacity, PojoSerializeAttributes baseAttrs)
        {
            _entries = new List<KeyValuePair<string, string>>(Math.Max(0, capacity) + baseAttrs.Length);
            if (baseAttrs._entries != null)
            {
                _entries.AddRange(baseAttrs._entries);
            }
        }

        public int Length => _entries?.Count ?? 0;

        /// <summary>
        /// Adds the value as text. Any sequence of strings (string[], List, IList) is joined with
        /// LIST_SEPARATOR; a null sequence is stored as an empty one, because its readers split the
        /// value without a null check.
        /// </summary>
        public PojoSerializeAttributes Add<T>(string id, T value)
        {
            if (_entries == null)
            {
                _entries = new List<KeyValuePair<string, string>>();
            }

            _entries.Add(new KeyValuePair<string, string>(id, ToText(value)));
            return this;
        }

        private static string ToText<T>(T value)
        {
            switch (value)
            {
                case null:
                    return typeof(IEnumerable<string>).IsAssignableFrom(typeof(T)) ? "" : null;
                case string text:
                    return text;
                case bool flag:
                    return flag ? "1" : "0";
                case IEnumerable<string> list:
                    return string.Join(LIST_SEPARATOR, list);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        public void Apply(Action<string, string> action)
        {
            if (_entries == null)
            {
                return;
            }

            foreach (KeyValuePair<string, string> entry in _entries)
            {
                action(entry.Key, entry.Value);
            }
        }

        public static string GetString(string value)
        {
            return value;
        }

        public static int GetInt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0;
            }

            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
            {
                return result;
            }

            // a value saved from a float or a long attribute
            return (int) GetFloat(value);
        }

        public static long GetLong(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0L;
            }

            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long result) ? result : 0L;
        }

        public static float GetFloat(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0f;
            }

            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : 0f;
        }

        /// <summary>
        /// "1" and "true" (any case) are true; anything else, null included, is false.
        /// </summary>
        public static bool GetBool(string value)
        {
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
