/*
 * Hands out named pools from one lazily created instance. The first request for a name builds a
 * PoolQ or PoolA and stores it, and later requests for that name return the stored pool.
 */
using System;
using System.Collections.Generic;

namespace game.pool
{
    /// <summary>
    /// Singleton keeping the pools by name, so a pool asked for twice is shared.
    /// </summary>
    public class PoolManager
    {
        private static readonly Lazy<PoolManager> Lazy = new Lazy<PoolManager>(() => new PoolManager());

        public static PoolManager Instance => Lazy.Value;

        private readonly Dictionary<string, object> _pools = new Dictionary<string, object>();

        private PoolManager()
        {
        }

        public PoolQ<T> GetPoolQ<T>(string name, int maxSize, PoolObjectBuilderImpl<T> builder)
        {
            // The lock makes look-up and insert one step, so concurrent first requests share one
            // pool.
            lock (_pools)
            {
                if (_pools.TryGetValue(name, out var pool))
                {
                    // The cast expects the name to have been first used with the same pool kind
                    // and T, or it throws InvalidCastException. maxSize and builder of later calls
                    // are ignored.
                    return (PoolQ<T>) pool;
                }

                var poolQ = new PoolQ<T>(name, maxSize, builder);
                _pools[name] = poolQ;
                return poolQ;
            }
        }

        public PoolA<T> GetPoolA<T>(string name, PoolObjectBuilderImpl<T> builder)
        {
            lock (_pools)
            {
                if (_pools.TryGetValue(name, out var pool))
                {
                    return (PoolA<T>) pool;
                }

                var poolA = new PoolA<T>(name, builder);
                _pools[name] = poolA;
                return poolA;
            }
        }
    }
}
