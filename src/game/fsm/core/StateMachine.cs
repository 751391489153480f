using System.Collections.Generic;
using game.logger;

namespace game.fsm.core
{
    /// <summary>
    /// A finite state machine: a table of (state, transition) -> next state, and a current state
    /// that is updated each frame. A transition missing from the table for the current state is
    /// ignored.
    /// </summary>
    public class StateMachine
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StateMachine));

        private readonly Dictionary<IState, Dictionary<ITransition, IState>> _table = new Dictionary<IState, Dictionary<ITransition, IState>>();

        public IState CurrentState { get; protected set; }

        public void AddTransition(IState from, ITransition transition, IState to)
        {
            if (!_table.TryGetValue(from, out var transitions))
            {
                transitions = new Dictionary<ITransition, IState>();
                _table[from] = transitions;
            }
            transitions[transition] = to;
        }

        /// <summary>
        /// Sets the state without a transition (the first state, or a forced one).
        /// </summary>
        public virtual bool SetState(IState state)
        {
            IState previous = CurrentState;
            if (previous == state)
            {
                return true;
            }
            if (previous != null && !previous.OnExit(state))
            {
                return false;
            }
            CurrentState = state;
            state?.OnEntry(previous);
            return true;
        }

        /// <summary>
        /// Returns true when the transition led to another state.
        /// </summary>
        public virtual bool TriggerTransition(ITransition transition)
        {
            if (CurrentState == null || transition == null)
            {
                return false;
            }
            if (_table.TryGetValue(CurrentState, out var transitions) && transitions.TryGetValue(transition, out var next))
            {
                if (LogManager.IsTrace)
                {
                    Logger.Trace("Transition {0} : {1} -> {2}", transition.Name, CurrentState.Name, next.Name);
                }
                return SetState(next);
            }
            return false;
        }

        public virtual void Update(int elapsedMilliseconds)
        {
            CurrentState?.Update(elapsedMilliseconds);
        }
    }
}
