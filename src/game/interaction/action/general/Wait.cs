using game.actor;
using game.timer;
using game.xml;

namespace game.interaction.action.general
{
    /// <summary>
    /// Runs its children after Value milliseconds (the rest of the parent's actions go on at
    /// once). The wait goes on while the game is frozen, so a script that froze the game can
    /// unfreeze it later; it holds while a cutscene is paused.
    /// </summary>
    public class Wait : InteractionAction
    {
        public Wait() : base(InteractionActionType.GENERAL_WAIT)
        {
        }

        public int Value { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Value = node.GetIntAttribute("value", 0);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            TimerComponent.Instance.AddTimedCallback(Value, 1, false, true, () => ResolveChildren(activator, activated));
        }
    }
}
