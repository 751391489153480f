namespace game.manager.update
{
    /// <summary>
    /// Something stepped every frame by the level while it runs (effects, script pollers). It
    /// returns true from Update once it is finished, and is then dropped.
    /// </summary>
    public interface IUpdatable
    {
        bool Update(int elapsedMilliseconds);
    }
}
