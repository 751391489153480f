using game.xml;

namespace game.item.usable
{
    /// <summary>
    /// An item the hero uses from the inventory (ITEM_USE); a consumable one is removed by use.
    /// </summary>
    public class UsableItem : Item
    {
        public UsableItem()
        {
            Type = ItemType.USE;
        }

        public bool Consumable { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Consumable = node.GetBoolAttribute("consumable", false);
        }
    }
}
