/*
 * A walking state that relays input actions to its state machine while active, listening to the
 * input component only between entry and exit.
 */
using game.action;
using game.fsm.core;
using game.input;

namespace game.fsm.behaviour;

public class BehaviourStateWalkInput(BehaviourStateMachine stateMachine, bool isWatchingState) : BehaviourStateWalkBase(stateMachine, isWatchingState), IActionListener
{
    protected override bool UpdateWalk(int elapsedMilliseconds)
    {
        // Does no timed walk work itself; this state reacts only to actions received through
        // ReceiveAction.
        return false;
    }

    public void ReceiveAction(GameAction action)
    {
        // Drops any action delivered while this state is not active.
        if (IsActive)
            StateMachine.SendAction(action, true);
    }

    public override bool OnEntry(IState previousState)
    {
        // Paired with the removal in OnExit, so the listener is registered only while the state is
        // entered.
        InputComponent.Instance.AddRegisteredListeners(this);
        return base.OnEntry(previousState);
    }

    public override bool OnExit(IState nextState)
    {
        InputComponent.Instance.RemoveRegisteredListeners(this);
        return base.OnExit(nextState);
    }

    public override string Name => "Input";
}
