using game.actor;
using game.interaction.evnt.tile;
using game.xml;

namespace game.interaction.action.actor
{
    /// <summary>
    /// Enables or disables an actor (a disabled actor neither acts nor collides; it fires
    /// ON_ENABLE / ON_DISABLE), then runs the children.
    /// </summary>
    public class ActorChangeEnabled : InteractionAction
    {
        public ActorChangeEnabled() : base(InteractionActionType.ACTOR_CHANGE_ENABLED)
        {
        }

        public string Id { get; set; }

        public bool Enabled { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Id = node.GetAttribute("id");
            Enabled = node.GetBoolAttribute("enabled", true);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Actor actor = FindActor(Id, activator, activated);
            if (actor != null && actor.Enabled != Enabled)
            {
                actor.Enabled = Enabled;
                actor.InteractiveObject?.FireEvent(Enabled ? TileEventType.ON_ENABLE : TileEventType.ON_DISABLE, activator);
            }
            ResolveChildren(activator, activated);
        }
    }
}
