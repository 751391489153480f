using System.Collections.Generic;
using game.logger;

namespace game.pool
{
    /// <summary>
    /// A pool kept as a queue: Get hands out a given-back object (readied by the builder) or a new
    /// one; GiveBack keeps the object for later, up to MaxSize objects waiting.
    /// </summary>
    public class PoolQ<T>
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PoolQ<T>));

        private readonly Queue<T> _queue;
        private readonly IPoolObjectBuilder<T> _builder;
        private int _created;

        public PoolQ(string name, int maxSize, IPoolObjectBuilder<T> builder)
        {
            Name = name;
            MaxSize = maxSize;
            _builder = builder;
            _queue = new Queue<T>();
        }

        public string Name { get; private set; }

        public int MaxSize { get; private set; }

        /// <summary>
        /// Objects waiting in the pool.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_queue)
                {
                    return _queue.Count;
                }
            }
        }

        /// <summary>
        /// Objects built by the pool since it was made.
        /// </summary>
        public int CreatedCount => _created;

        public T Get()
        {
            lock (_queue)
            {
                if (_queue.Count > 0)
                {
                    return _builder.Reuse(_queue.Dequeue());
                }

                _created++;
            }

            return _builder.Create();
        }

        public void GiveBack(T pooledObject)
        {
            if (pooledObject == null)
            {
                return;
            }

            lock (_queue)
            {
                if (_queue.Count < MaxSize)
                {
                    _queue.Enqueue(pooledObject);
                }
                else if (LogManager.IsTrace)
                {
                    Logger.Trace("Pool {0} is full, object dropped", Name);
                }
            }
        }
    }
}
