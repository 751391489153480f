namespace game.save
{
    /// <summary>
    /// ActorFx.cs imports this namespace but uses nothing from it; saves are game.persistence's
    /// (PersistenceManager).
    /// </summary>
    internal static class SaveGame
    {
    }
}
