/*
 * Defines the behaviour state named Still, a walk state whose walk update does nothing and always
 * returns false.
 */
namespace game.fsm.behaviour
{
    public class BehaviourStateWalkStill : BehaviourStateWalkBase
    {
        /// <summary>
        /// Passes both arguments unchanged to the walk base.
        /// </summary>
        public BehaviourStateWalkStill(BehaviourStateMachine stateMachine, bool isWatchingState) : base(stateMachine, isWatchingState)
        {
        }

        override protected bool UpdateWalk(int elapsedMilliseconds)
        {
            return false;
        }

        override public string Name => "Still";
    }
}
