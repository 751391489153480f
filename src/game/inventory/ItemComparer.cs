/*
 * Comparer for sorting inventory items, shared through a static Instance.
 */
using System.Collections.Generic;
using game.item;

namespace game.inventory
{
    /// <summary>
    /// Inventory order: by item type (the ItemType order), then by name.
    /// </summary>
    public class ItemComparer : IComparer<Item>
    {
        public static readonly ItemComparer Instance = new ItemComparer();

        public int Compare(Item x, Item y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }
            // Null items sort before all others, and two nulls compare equal through the reference
            // check above.
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            int type = x.Type.CompareTo(y.Type);
            // Names compare ordinally, by character code, so uppercase letters sort before
            // lowercase and culture plays no part.
            return type != 0 ? type : string.CompareOrdinal(x.Name, y.Name);
        }
    }
}
