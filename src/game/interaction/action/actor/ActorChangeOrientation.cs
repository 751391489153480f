using game.actor;
using game.xml;

namespace game.interaction.action.actor
{
    /// <summary>
    /// Turns an actor to face an orientation (its name: DOWN, UP, LEFT, RIGHT), then runs the
    /// children.
    /// </summary>
    public class ActorChangeOrientation : InteractionAction
    {
        public ActorChangeOrientation() : base(InteractionActionType.ACTOR_CHANGE_ORIENTATION)
        {
        }

        public string Id { get; set; }

        /// <summary>
        /// The name of the orientation.
        /// </summary>
        public string OrientationType { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Id = node.GetAttribute("id");
            OrientationType = node.GetAttribute("orientation");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Actor actor = FindActor(Id, activator, activated);
            var orientation = sprite.OrientationType.FromName(OrientationType);
            if (actor != null && orientation != null)
            {
                actor.SetCurrentOrientation(orientation, true);
            }
            ResolveChildren(activator, activated);
        }
    }
}
