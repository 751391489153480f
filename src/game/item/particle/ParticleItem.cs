using game.xml;

namespace game.item.particle
{
    /// <summary>
    /// One piece of a collection; the set is complete when every piece of the collection is owned.
    /// </summary>
    public class ParticleItem : Item
    {
        public ParticleItem()
        {
            Type = ItemType.MISC;
        }

        public string Collection { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Collection = node.GetAttribute("collection");
        }
    }
}
