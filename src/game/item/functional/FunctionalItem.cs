using game.xml;

namespace game.item.functional
{
    /// <summary>
    /// An item whose only job is to be checked or used by scripts (keys, cards, documents).
    /// </summary>
    public class FunctionalItem : Item
    {
        public FunctionalItem()
        {
            Type = ItemType.USE;
        }

        public string Target { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Target = node.GetAttribute("target");
        }
    }
}
