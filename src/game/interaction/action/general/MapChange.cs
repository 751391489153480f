using game.actor;
using game.common;
using game.level;
using game.xml;

namespace game.interaction.action.general
{
    /// <summary>
    /// Goes to another level, at a tile position and pixel offset, and saves automatically on
    /// arrival. The load is queued to the next update, after the running script; the children run
    /// before it.
    /// </summary>
    public class MapChange : InteractionAction
    {
        public MapChange() : base(InteractionActionType.GENERAL_MAP_CHANGE)
        {
        }

        public string Map { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            Map = node.GetAttribute("map");
            X = node.GetIntAttribute("x");
            Y = node.GetIntAttribute("y");
            OffsetX = node.GetIntAttribute("offset_x");
            OffsetY = node.GetIntAttribute("offset_y");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            ResolveChildren(activator, activated);
            MonogameComponent.GAME.QueueAction(() => LevelComponent.Instance.LoadLevel(Map, X, Y, OffsetX, OffsetY, true, false, true));
        }
    }
}
