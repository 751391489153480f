using game.xml;

namespace game.item.equip
{
    /// <summary>
    /// An item the hero holds in a hand slot, such as a light source; Light names the light it casts.
    /// </summary>
    public class EquipItem : Item
    {
        public EquipItem()
        {
            Type = ItemType.EQUIP;
        }

        public game.inventory.slot.EquipSlot Slot { get; set; } = game.inventory.slot.EquipSlot.HAND;

        public string Light { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Slot = System.Enum.TryParse(node.GetAttribute("slot", "HAND"), true, out game.inventory.slot.EquipSlot slot) ? slot : game.inventory.slot.EquipSlot.HAND;
            Light = node.GetAttribute("light");
        }
    }
}
