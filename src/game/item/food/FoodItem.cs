using game.xml;

namespace game.item.food
{
    /// <summary>
    /// Something to eat: eating it (ON_ITEM_EAT) gives back Health points.
    /// </summary>
    public class FoodItem : Item
    {
        public FoodItem()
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
