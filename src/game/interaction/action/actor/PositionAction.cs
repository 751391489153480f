using game.actor;
using game.constants;
using game.xml;

namespace game.interaction.action.actor
{
    /// <summary>
    /// Base of the actions that put something at a position: a tile of the game's grid (x to the
    /// right, y up) and a pixel offset.
    /// </summary>
    public abstract class PositionAction : InteractionAction
    {
        protected PositionAction(InteractionActionType actionType) : base(actionType)
        {
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }

        public int PixelX => X * Constants.TILE_SIZE + OffsetX;
        public int PixelY => Y * Constants.TILE_SIZE + OffsetY;

        public override void ImportAttributes(Xmlnode node)
        {
            X = node.GetIntAttribute("x");
            Y = node.GetIntAttribute("y");
            OffsetX = node.GetIntAttribute("offset_x");
            OffsetY = node.GetIntAttribute("offset_y");
        }
    }

    /// <summary>
    /// Moves an actor to a position at once, then runs the children.
    /// </summary>
    public class ActorChangePosition : PositionAction
    {
        public ActorChangePosition() : base(InteractionActionType.ACTOR_CHANGE_POSITION)
        {
        }

        public string Id { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Id = node.GetAttribute("id");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Actor actor = FindActor(Id, activator, activated);
            if (actor != null)
            {
                actor.X = PixelX;
                actor.Y = PixelY;
                actor.Update(0);
            }
            ResolveChildren(activator, activated);
        }
    }
}
