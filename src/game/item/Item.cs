using game.xml;

namespace game.item
{
    /// <summary>
    /// An item of the game. ItemManager keeps one instance per item name; its Quantity is what
    /// the hero owns (0: not in the inventory). ExtraValue1-3 hold item-specific saved state and
    /// FirstInstanceTime the time (Unix ms) the hero first got it.
    /// </summary>
    public class Item
    {
        public Item()
        {
        }

        public string Name { get; set; }

        public ItemType Type { get; set; } = ItemType.MISC;

        /// <summary>
        /// The name of the item's icon texture.
        /// </summary>
        public string Texture { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// The most the inventory holds of this item; -1 for no limit.
        /// </summary>
        public int MaxQuantity { get; set; } = -1;

        /// <summary>
        /// Familiar items are the ones HasAllFamiliarItems looks for.
        /// </summary>
        public bool Familiar { get; set; }

        public string ExtraValue1 { get; set; }
        public string ExtraValue2 { get; set; }
        public string ExtraValue3 { get; set; }

        public long FirstInstanceTime { get; set; }

        /// <summary>
        /// The text keys of the item's name and description.
        /// </summary>
        public string NameKey => "item." + Name;
        public string DescriptionKey => "item." + Name + ".description";

        /// <summary>
        /// Reads the item node of the items descriptor (see ItemManager).
        /// </summary>
        public virtual void ImportAttributes(Xmlnode node)
        {
            Name = node.GetAttribute("name");
            // Without a type attribute the item keeps its class's type.
            if (System.Enum.TryParse(node.GetAttribute("type", ""), true, out ItemType type))
            {
                Type = type;
            }
            Texture = node.GetAttribute("texture", Name);
            MaxQuantity = node.GetIntAttribute("max", -1);
            Familiar = node.GetBoolAttribute("familiar", false);
        }

        /// <summary>
        /// Back to the state of a new game: not owned, no saved state.
        /// </summary>
        public virtual void Reinit()
        {
            Quantity = 0;
            ExtraValue1 = null;
            ExtraValue2 = null;
            ExtraValue3 = null;
            FirstInstanceTime = 0;
        }

        /// <summary>
        /// Changes the quantity by delta, within 0 and MaxQuantity; returns the new quantity.
        /// </summary>
        public int ChangeQuantity(int delta)
        {
            int quantity = Quantity + delta;
            if (MaxQuantity >= 0 && quantity > MaxQuantity)
            {
                quantity = MaxQuantity;
            }
            if (quantity < 0)
            {
                quantity = 0;
            }
            if (Quantity == 0 && quantity > 0 && FirstInstanceTime == 0)
            {
                FirstInstanceTime = util.TimeUtil.ToUnixTimeMilliseconds();
            }
            Quantity = quantity;
            return quantity;
        }

        public override string ToString()
        {
            return $"{Name} x{Quantity}";
        }
    }
}
