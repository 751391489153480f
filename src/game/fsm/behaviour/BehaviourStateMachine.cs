using game.action;
using game.actor;
using game.fsm.core;
using game.interaction.behaviour;

namespace game.fsm.behaviour
{
    /// <summary>
    /// A being's behaviour: its current walk state (StateBaseWalk), its mood, sight and speed,
    /// and what it watches. Walk states drive the being by sending it game actions.
    /// </summary>
    public class BehaviourStateMachine : StateMachine
    {
        public BehaviourStateMachine(Being being)
        {
            Being = being;
            Watch = new Watch(being, SightType.MEDIUM);
        }

        public Being Being { get; }

        public Watch Watch { get; set; }

        public MoodType Mood { get; set; } = MoodType.OBJECT;

        public SightType Sight
        {
            get => Watch?.Sight ?? SightType.MEDIUM;
            set
            {
                if (Watch != null)
                {
                    Watch.Sight = value;
                }
            }
        }

        public SpeedType Speed { get; set; } = SpeedType.NORMAL;

        public BehaviourStateWalkBase StateBaseWalk => CurrentState as BehaviourStateWalkBase;

        /// <summary>
        /// Switches to another walk state (the current one is left first).
        /// </summary>
        public bool ChangeWalk(BehaviourStateWalkBase walkState)
        {
            return SetState(walkState);
        }

        /// <summary>
        /// Makes the being act: walk actions move it, the activate action uses what is in front.
        /// fromInput tells the action comes from the player.
        /// </summary>
        public void SendAction(GameAction action, bool fromInput)
        {
            Being?.ReceiveAction(action, fromInput);
        }
    }
}
