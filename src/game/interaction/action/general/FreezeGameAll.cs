using game.actor;
using game.ui;

namespace game.interaction.action.general
{
    /// <summary>
    /// Freezes the whole game (actors, input) for a scripted scene, then runs the children.
    /// </summary>
    public class FreezeGameAll : InteractionAction
    {
        public FreezeGameAll() : base(InteractionActionType.GENERAL_FREEZE_GAME_ALL)
        {
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_ALL);
            ResolveChildren(activator, activated);
        }
    }

    /// <summary>
    /// Ends a freeze started by a script, then runs the children.
    /// </summary>
    public class FreezeGameUnfreeze : InteractionAction
    {
        public FreezeGameUnfreeze() : base(InteractionActionType.GENERAL_FREEZE_GAME_UNFREEZE)
        {
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            UiComponent.Instance.UnfreezeGame();
            ResolveChildren(activator, activated);
        }
    }
}
