/*
 * Script action that moves a being by simulated input over time. Resolve hands an InputMove to the
 * level's updatables. On each update, InputMove sends the chosen action to the being until the
 * summed frame time reaches Duration, then sends a stop and runs the children. The children
 * therefore run frames later. The exception is when no being matches the id or Duration is not
 * positive: then nothing moves and they run at once.
 */
using game.action;
using game.actor;
using game.manager.update;
using game.level;
using game.xml;

namespace game.interaction.action.actor
{
    /// <summary>
    /// Makes a being walk as if the player pushed a direction, for Duration ms; the children run
    /// when the walk ends.
    /// </summary>
    public class ActorInputMoveAction : InteractionAction
    {
        public ActorInputMoveAction() : base(InteractionActionType.ACTOR_INPUT_MOVE_ACTION)
        {
        }

        public string Id { get; set; }

        public GameActionType Action { get; set; } = GameActionType.WALK_DOWN;

        public int Duration { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Id = node.GetAttribute("id");
            // A missing or unknown action name leaves WALK_DOWN; the name is matched without
            // regard to case.
            if (System.Enum.TryParse(node.GetAttribute("action", ""), true, out GameActionType action))
            {
                Action = action;
            }
            Duration = node.GetIntAttribute("duration", 0);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Being being = FindActor(Id, activator, activated) as Being;
            if (being == null || Duration <= 0)
            {
                ResolveChildren(activator, activated);
                return;
            }
            LevelComponent.Instance.Updatables.Add(new InputMove(this, being, activator, activated));
        }

        private class InputMove : IUpdatable
        {
            private readonly ActorInputMoveAction _action;
            private readonly Being _being;
            private readonly Actor _activator;
            private readonly Actor _activated;
            /// <summary>
            /// Sum of frame times since the move was registered, checked against the action's
            /// Duration on each update.
            /// </summary>
            private int _elapsed;

            public InputMove(ActorInputMoveAction action, Being being, Actor activator, Actor activated)
            {
                _action = action;
                _being = being;
                _activator = activator;
                _activated = activated;
            }

            public bool Update(int elapsedMilliseconds)
            {
                _elapsed += elapsedMilliseconds;
                // Example: Duration 500 with 16 ms frames sends the walk on 31 updates (496 ms),
                // then stops on the 32nd at 512 ms; the frame that crosses the limit sends no
                // walk.
                if (_elapsed >= _action.Duration)
                {
                    // The stop is sent before the children run, so a child acting on the same
                    // being comes after it.
                    _being.ReceiveAction(GameAction.StopAction, false);
                    _action.ResolveChildren(_activator, _activated);
                    return true;
                }
                _being.ReceiveAction(GameAction.GetAction(_action.Action), false);
                return false;
            }
        }
    }
}
