namespace game.pool
{
    /// <summary>
    /// Makes the objects of a pool: Create builds a new one, Reuse readies one given back before it
    /// is handed out again.
    /// </summary>
    public interface IPoolObjectBuilder<T>
    {
        T Create();

        T Reuse(T pooledObject);
    }
}
