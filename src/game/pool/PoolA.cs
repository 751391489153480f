using System.Collections.Generic;

namespace game.pool
{
    /// <summary>
    /// A pool kept as an array of slots: Get hands out an object with the id of its slot, and
    /// GiveBack(object, id) frees that slot. A freed slot's object is readied by the builder when it
    /// is handed out again.
    /// </summary>
    public class PoolA<T>
    {
        private readonly List<T> _objects = new List<T>();
        private readonly List<bool> _inUse = new List<bool>();
        private readonly Stack<int> _freeSlots = new Stack<int>();
        private readonly IPoolObjectBuilder<T> _builder;

        public PoolA(string name, IPoolObjectBuilder<T> builder)
        {
            Name = name;
            _builder = builder;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Objects built by the pool, in use or not.
        /// </summary>
        public int Size
        {
            get
            {
                lock (_objects)
                {
                    return _objects.Count;
                }
            }
        }

        public T Get(out int id)
        {
            lock (_objects)
            {
                if (_freeSlots.Count > 0)
                {
                    id = _freeSlots.Pop();
                    _inUse[id] = true;
                    _objects[id] = _builder.Reuse(_objects[id]);
                    return _objects[id];
                }

                var pooledObject = _builder.Create();
                id = _objects.Count;
                _objects.Add(pooledObject);
                _inUse.Add(true);
                return pooledObject;
            }
        }

        /// <summary>
        /// Frees the slot id; an unknown or already free slot is ignored.
        /// </summary>
        public void GiveBack(T pooledObject, int id)
        {
            lock (_objects)
            {
                if (id < 0 || id >= _objects.Count || !_inUse[id])
                {
                    return;
                }

                _objects[id] = pooledObject;
                _inUse[id] = false;
                _freeSlots.Push(id);
            }
        }
    }
}
