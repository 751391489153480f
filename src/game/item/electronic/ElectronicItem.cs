using game.xml;

namespace game.item.electronic
{
    /// <summary>
    /// A device running on a charge, from 0 to MaxCharge.
    /// </summary>
    public class ElectronicItem : game.item.usable.UsableItem
    {
        public ElectronicItem()
        {
            Type = ItemType.USE;
        }

        public int MaxCharge { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            MaxCharge = node.GetIntAttribute("charge", 0);
        }
    }
}
