namespace game.fsm.core
{
    /// <summary>
    /// A named event that moves a state machine from one state to another.
    /// </summary>
    public interface ITransition
    {
        string Name { get; }
    }
}
