using System.Collections.Generic;

namespace game.inventory.container
{
    /// <summary>
    /// The content of a container actor (a drawer, a locker): item names with quantities, and
    /// whether it is locked. Taking from it moves the items into the inventory.
    /// </summary>
    public class ContentContainer
    {
        public bool Locked { get; set; }

        public List<ContentItem> Items { get; } = new List<ContentItem>();

        public bool IsEmpty
        {
            get
            {
                foreach (var item in Items)
                {
                    if (item.Quantity > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public int GetQuantity(string itemType)
        {
            int quantity = 0;
            foreach (var item in Items)
            {
                if (item.ItemType == itemType)
                {
                    quantity += item.Quantity;
                }
            }
            return quantity;
        }

        public void Add(string itemType, int quantity)
        {
            foreach (var item in Items)
            {
                if (item.ItemType == itemType)
                {
                    item.Quantity += quantity;
                    return;
                }
            }
            Items.Add(new ContentItem(itemType, quantity));
        }
    }

    /// <summary>
    /// An item name and quantity held by a container.
    /// </summary>
    public class ContentItem
    {
        public ContentItem(string itemType, int quantity)
        {
            ItemType = itemType;
            Quantity = quantity;
        }

        public string ItemType { get; set; }

        public int Quantity { get; set; }
    }
}
