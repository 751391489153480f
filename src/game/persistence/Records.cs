using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace game.persistence
{
    /// <summary>
    /// An ordered store of records keyed by a string id. Entries keep their insertion order;
    /// setting an existing id replaces its record in place.
    /// The binary form is: count, then for each entry its id and its value (a plain string when T is
    /// string, otherwise the record's own Export).
    /// </summary>
    public class Records<T> : ISerializable
    {
        private static readonly bool IsString = typeof(T) == typeof(string);

        private readonly List<string> _ids = new List<string>();

        private readonly Dictionary<string, int> _indexes = new Dictionary<string, int>();

        private readonly ReadOnlyCollection<string> _readOnlyIds;

        public Records()
        {
            _readOnlyIds = _ids.AsReadOnly();
        }

        /// <summary>
        /// The records, in insertion order.
        /// </summary>
        public List<T> Entries { get; } = new List<T>();

        /// <summary>
        /// The ids, in the same order as Entries.
        /// </summary>
        public ICollection<string> Ids => _readOnlyIds;

        /// <summary>
        /// Gets the record of this id, or the default (null) when there is none; setting adds or
        /// replaces.
        /// </summary>
        public T this[string id]
        {
            get
            {
                if (id != null && _indexes.TryGetValue(id, out int index))
                {
                    return Entries[index];
                }

                return default(T);
            }
            set
            {
                if (_indexes.TryGetValue(id, out int index))
                {
                    Entries[index] = value;
                }
                else
                {
                    _indexes[id] = _ids.Count;
                    _ids.Add(id);
                    Entries.Add(value);
                }
            }
        }

        public bool Contains(string id)
        {
            return id != null && _indexes.ContainsKey(id);
        }

        public bool Remove(string id)
        {
            if (id == null || !_indexes.TryGetValue(id, out int index))
            {
                return false;
            }

            _ids.RemoveAt(index);
            Entries.RemoveAt(index);
            _indexes.Remove(id);
            for (int i = index; i < _ids.Count; i++)
            {
                _indexes[_ids[i]] = i;
            }

            return true;
        }

        public void Clear()
        {
            _ids.Clear();
            _indexes.Clear();
            Entries.Clear();
        }

        public int Count()
        {
            return Entries.Count;
        }

        /// <summary>
        /// A null record of a serializable type has no body to write, so it is left out.
        /// </summary>
        public void Export(BinarySerializer serializer)
        {
            int count = 0;
            for (int i = 0; i < Entries.Count; i++)
            {
                if (IsString || Entries[i] != null)
                {
                    count++;
                }
            }

            serializer.Write(count);
            for (int i = 0; i < Entries.Count; i++)
            {
                T value = Entries[i];
                if (IsString)
                {
                    serializer.Write(_ids[i]);
                    serializer.Write((string) (object) value);
                }
                else if (value != null)
                {
                    serializer.Write(_ids[i]);
                    ((ISerializable) value).Export(serializer);
                }
            }
        }

        public void Import(BinaryDeserializer deserializer)
        {
            Clear();
            int count = deserializer.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string id = deserializer.ReadString();
                T value;
                if (IsString)
                {
                    value = (T) (object) deserializer.ReadString();
                }
                else
                {
                    value = Activator.CreateInstance<T>();
                    ((ISerializable) value).Import(deserializer);
                }

                this[id] = value;
            }
        }
    }
}
