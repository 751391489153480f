using System;
using System.Collections.Generic;

namespace game.persistence.pojo
{
    /// <summary>
    /// The nested records of a record: for each id, the type name used to recreate them and the
    /// records themselves. A value type for the same reasons as PojoSerializeAttributes: default
    /// means none, and Add both changes this value and returns it.
    /// </summary>
    public struct PojoSerializeComplexTypes
    {
        private struct Entry
        {
            public string Id;
            public string Type;
            public ISerializable[] Values;
        }

        /// <summary>
        /// The type name that stands for an empty slot: Pojo.CreatePojo maps it to null and no body is
        /// read for it.
        /// </summary>
        public static readonly string NULL_TYPE = typeof(ISerializable).ToString();

        private List<Entry> _entries;

        public PojoSerializeComplexTypes(int capacity)
        {
            _entries = new List<Entry>(Math.Max(0, capacity));
        }

        public PojoSerializeComplexTypes(int capacity, PojoSerializeComplexTypes baseComplexTypes)
        {
            _entries = new List<Entry>(Math.Max(0, capacity) + baseComplexTypes.Length);
            if (baseComplexTypes._entries != null)
            {
                _entries.AddRange(baseComplexTypes._entries);
            }
        }

        public int Length => _entries?.Count ?? 0;

        /// <summary>
        /// One nested record. Without a type, the record's own type is written (so that subclasses
        /// such as WalkPathPojo come back as themselves). A null record is always written as
        /// NULL_TYPE, since Pojo.Export writes no body for it.
        /// </summary>
        public PojoSerializeComplexTypes Add(string id, ISerializable value, string type)
        {
            return AddEntry(id, value == null ? NULL_TYPE : type ?? value.GetType().ToString(), new[] { value });
        }

        /// <summary>
        /// A list of records of one type; without a type, T's name is written. Null records are left
        /// out: the list is written as one type name and a count, so an empty slot could not be read
        /// back.
        /// </summary>
        public PojoSerializeComplexTypes Add<T>(string id, IList<T> values, string type) where T : ISerializable
        {
            List<ISerializable> serializables = new List<ISerializable>(values?.Count ?? 0);
            if (values != null)
            {
                foreach (T value in values)
                {
                    if (value != null)
                    {
                        serializables.Add(value);
                    }
                }
            }

            return AddEntry(id, type ?? typeof(T).ToString(), serializables.ToArray());
        }

        private PojoSerializeComplexTypes AddEntry(string id, string type, ISerializable[] values)
        {
            if (_entries == null)
            {
                _entries = new List<Entry>();
            }

            _entries.Add(new Entry { Id = id, Type = type, Values = values });
            return this;
        }

        public void Apply(Action<string, string, ISerializable[]> action)
        {
            if (_entries == null)
            {
                return;
            }

            foreach (Entry entry in _entries)
            {
                action(entry.Id, entry.Type, entry.Values);
            }
        }
    }
}
