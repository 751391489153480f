using game.xml;

namespace game.item.beverage
{
    /// <summary>
    /// Something to drink: drinking it gives back Health points.
    /// </summary>
    public class BeverageItem : Item
    {
        public BeverageItem()
        {
            Type = ItemType.HEALTH;
        }

        public int Health { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Health = node.GetIntAttribute("health", 0);
        }
    }
}
