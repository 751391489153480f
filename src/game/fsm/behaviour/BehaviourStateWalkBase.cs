using game.fsm.core;

namespace game.fsm.behaviour
{
    /// <summary>
    /// A walk state of a being's behaviour: how it moves (stands still, follows input, walks a
    /// path...). A watching state also runs the behaviour's watch each update.
    /// </summary>
    public abstract class BehaviourStateWalkBase : IState
    {
        protected BehaviourStateWalkBase(BehaviourStateMachine stateMachine, bool isWatchingState)
        {
            StateMachine = stateMachine;
            IsWatchingState = isWatchingState;
        }

        public BehaviourStateMachine StateMachine { get; }

        public bool IsWatchingState { get; }

        public bool IsActive { get; private set; }

        public abstract string Name { get; }

        public virtual bool OnEntry(IState previousState)
        {
            IsActive = true;
            return true;
        }

        public virtual bool OnExit(IState nextState)
        {
            IsActive = false;
            return true;
        }

        /// <summary>
        /// Returns true when the walk is finished.
        /// </summary>
        public bool Update(int elapsedMilliseconds)
        {
            if (IsWatchingState)
            {
                StateMachine.Watch?.Update(elapsedMilliseconds);
            }
            return UpdateWalk(elapsedMilliseconds);
        }

        protected abstract bool UpdateWalk(int elapsedMilliseconds);

        public override string ToString()
        {
            return Name;
        }
    }
}
