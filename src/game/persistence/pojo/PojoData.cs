/*
 * Holds one typed value or list as a single string: each constructor joins its values with "|" and
 * records their type. Example: the ints 1, 2, 3 give Value "1|2|3", Type INTEGER and IsList true.
 * A single value also sets IsList; no values give an empty Value with IsList false.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class PojoData
    {
        public static readonly string SEPARATOR = "|";

        public PojoDataType Type { get; set; }

        public bool IsList { get; set; }

        public string Id { get; set; }

        public string Value { get; set; }

        public PojoData()
        {
        }

        public PojoData(string id, params string[] values)
        {
            Id = id;
            Type = PojoDataType.STRING;
            IsList = values.Length != 0;
            Value = string.Join(SEPARATOR, values);
        }

        public PojoData(string id, params int[] values)
        {
            Id = id;
            Type = PojoDataType.INTEGER;
            IsList = values.Length != 0;
            Value = string.Join(SEPARATOR, values);
        }

        public PojoData(string id, params long[] values)
        {
            Id = id;
            Type = PojoDataType.LONG;
            IsList = values.Length != 0;
            Value = string.Join(SEPARATOR, values);
        }

        public PojoData(string id, params float[] values)
        {
            Id = id;
            Type = PojoDataType.FLOAT;
            IsList = values.Length != 0;
            // Floats are joined in their ToString form, which uses the current culture's decimal
            // separator.
            Value = string.Join(SEPARATOR, values);
        }
    }
}
