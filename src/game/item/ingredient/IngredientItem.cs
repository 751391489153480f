using game.xml;

namespace game.item.ingredient
{
    /// <summary>
    /// A part that goes into a creatable item.
    /// </summary>
    public class IngredientItem : Item
    {
        public IngredientItem()
        {
            Type = ItemType.MISC;
        }

        public string Family { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Family = node.GetAttribute("family");
        }
    }
}
