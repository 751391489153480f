using System;

namespace game.pool
{
    public class PoolObjectBuilderImpl<T> : IPoolObjectBuilder<T>
    {
        private readonly Func<T> _create;
        private readonly Func<T, T> _reuse;

        /// <param name="create">builds a new object</param>
        /// <param name="reuse">readies an object given back (e.g. clears it) and returns it</param>
        public PoolObjectBuilderImpl(Func<T> create, Func<T, T> reuse)
        {
            _create = create;
            _reuse = reuse;
        }

        public T Create()
        {
            return _create();
        }

        public T Reuse(T pooledObject)
        {
            return _reuse != null ? _reuse(pooledObject) : pooledObject;
        }
    }
}
