namespace game.fsm.core
{
    /// <summary>
    /// A state of a state machine. OnEntry and OnExit return false to refuse the change.
    /// </summary>
    public interface IState
    {
        string Name { get; }

        bool OnEntry(IState previousState);

        bool OnExit(IState nextState);

        /// <summary>
        /// Advances the state; returns true when the state has finished its job.
        /// </summary>
        bool Update(int elapsedMilliseconds);
    }
}
