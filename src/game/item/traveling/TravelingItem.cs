using game.xml;

namespace game.item.traveling
{
    /// <summary>
    /// An item that takes the hero to a level (Map) at a tile position.
    /// </summary>
    public class TravelingItem : game.item.usable.UsableItem
    {
        public TravelingItem()
        {
            Type = ItemType.USE;
        }

        public string Map { get; set; }
        public int X { get; set; }
        public int Y { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Map = node.GetAttribute("map");
            X = node.GetIntAttribute("x");
            Y = node.GetIntAttribute("y");
        }
    }
}
