using System;
using game.fsm.core;

namespace game.fsm.move.actor
{
    /// <summary>
    /// How an actor moves: standing, walking or running. Each state tells the actor through a
    /// callback, which shows the matching animation. WALK, RUN and STOP lead to the matching
    /// state from any state.
    /// </summary>
    public class ActorStateMachine : StateMachine
    {
        public ActorStateMachine(Action<ActorMoveState> onStateEntry)
        {
            StandState = new ActorMoveState("Stand", onStateEntry);
            WalkState = new ActorMoveState("Walk", onStateEntry);
            RunState = new ActorMoveState("Run", onStateEntry);

            foreach (var state in new[] { StandState, WalkState, RunState })
            {
                AddTransition(state, ActorTransitions.STOP, StandState);
                AddTransition(state, ActorTransitions.WALK, WalkState);
                AddTransition(state, ActorTransitions.RUN, RunState);
            }
            SetState(StandState);
        }

        public ActorMoveState StandState { get; }
        public ActorMoveState WalkState { get; }
        public ActorMoveState RunState { get; }

        public bool IsMoving => CurrentState != StandState;
    }

    /// <summary>
    /// A move state; entering it calls the owner's callback.
    /// </summary>
    public class ActorMoveState : IState
    {
        private readonly Action<ActorMoveState> _onEntry;

        public ActorMoveState(string name, Action<ActorMoveState> onEntry)
        {
            Name = name;
            _onEntry = onEntry;
        }

        public string Name { get; }

        public bool OnEntry(IState previousState)
        {
            _onEntry?.Invoke(this);
            return true;
        }

        public bool OnExit(IState nextState)
        {
            return true;
        }

        public bool Update(int elapsedMilliseconds)
        {
            return false;
        }
    }
}
