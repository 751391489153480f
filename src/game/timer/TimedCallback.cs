namespace game.timer
{
    /// <summary>
    /// A callback advanced by elapsed time, either by the timer component or by its owner's own
    /// Update. Done is set once it has nothing left to run (or by the owner, to cancel it).
    /// </summary>
    public abstract class TimedCallback
    {
        public bool Done { get; set; }

        /// <summary>
        /// Important callbacks keep running while the timer component runs only important ones
        /// (a paused cutscene).
        /// </summary>
        public bool Important { get; protected set; }

        /// <summary>
        /// When false, the timer component holds this callback while the game is frozen.
        /// </summary>
        public bool RunWhileFrozen { get; set; } = true;

        public abstract void Update(int elapsedMilliseconds);
    }
}
