using game.xml;

namespace game.item.creatable
{
    /// <summary>
    /// An item made from ingredients (their names, comma separated).
    /// </summary>
    public class CreatableItem : Item
    {
        public CreatableItem()
        {
            Type = ItemType.MISC;
        }

        public string[] Ingredients { get; set; } = new string[0];

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            string ingredients = node.GetAttribute("ingredients");
            Ingredients = string.IsNullOrEmpty(ingredients) ? new string[0] : ingredients.Split(',');
        }
    }
}
