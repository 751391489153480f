using game.xml;

namespace game.item.throwable
{
    /// <summary>
    /// An item thrown in front of the hero, to Range pixels.
    /// </summary>
    public class ThrowableItem : game.item.usable.UsableItem
    {
        public ThrowableItem()
        {
            Type = ItemType.USE;
        }

        public int Range { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Range = node.GetIntAttribute("range", 64);
        }
    }
}
