using game.actor;
using game.xml;

namespace game.interaction.action.actor
{
    /// <summary>
    /// Changes how solid an actor is (0: not solid, 1: solid, 2: solid for objects), then runs
    /// the children.
    /// </summary>
    public class ActorChangeSolid : InteractionAction
    {
        public ActorChangeSolid() : base(InteractionActionType.ACTOR_CHANGE_SOLID)
        {
        }

        public string Id { get; set; }

        public int Solid { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Id = node.GetAttribute("id");
            string solid = node.GetAttribute("solid", "0");
            Solid = solid == "true" ? 1 : solid == "false" ? 0 : node.GetIntAttribute("solid", 0);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            FindActor(Id, activator, activated)?.InteractiveObject?.SetSolid(Solid);
            ResolveChildren(activator, activated);
        }
    }
}
