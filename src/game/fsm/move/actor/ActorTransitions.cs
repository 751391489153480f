using game.fsm.core;

namespace game.fsm.move.actor
{
    /// <summary>
    /// The transitions of an actor's move state machine.
    /// </summary>
    public static class ActorTransitions
    {
        public static readonly Transition WALK = new Transition("WALK");
        public static readonly Transition RUN = new Transition("RUN");
        public static readonly Transition STOP = new Transition("STOP");
    }
}
