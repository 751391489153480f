using game.xml;

namespace game.item.clothes
{
    /// <summary>
    /// An outfit: wearing it changes the hero's texture pack type.
    /// </summary>
    public class ClothesItem : Item
    {
        public ClothesItem()
        {
            Type = ItemType.MISC;
        }

        public string TexturePackType { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            TexturePackType = node.GetAttribute("pack_type");
        }
    }
}
