/*
 * Script action that looks up one actor by id, using the running script's activator and activated
 * actors, and sets its Visible flag. The children run afterwards whether or not an actor was
 * found.
 */
using game.actor;
using game.xml;

namespace game.interaction.action.actor
{
    /// <summary>
    /// Shows or hides an actor, then runs the children.
    /// </summary>
    public class ActorChangeVisibility : InteractionAction
    {
        public ActorChangeVisibility() : base(InteractionActionType.ACTOR_CHANGE_VISIBILITY)
        {
        }

        public string Id { get; set; }

        public bool Visible { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Id = node.GetAttribute("id");
            // Without a visible attribute the value is true, so a bare tag shows the actor.
            Visible = node.GetBoolAttribute("visible", true);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Actor actor = FindActor(Id, activator, activated);
            if (actor != null)
            {
                actor.Visible = Visible;
            }
            ResolveChildren(activator, activated);
        }
    }
}
