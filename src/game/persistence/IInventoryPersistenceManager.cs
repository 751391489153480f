using System.Collections.Generic;
using game.item;
using game.item.equip;

namespace game.persistence
{
    /// <summary>
    /// Inventory storage; quantities change by a delta.
    /// </summary>
    public interface IInventoryPersistenceManager
    {

        /// <summary>
        /// Change an item quantity
        /// </summary>
        /// <param name="item">the changed item</param>
        /// <param name="quantity">the quantity to add</param>
        public Item ChangeItem(Item item, int quantity);

        /// <summary>
        /// Change an item quantity
        /// </summary>
        /// <param name="itemName">the changed item name</param>
        /// <param name="quantity">the quantity to add</param>
        public Item ChangeItem(string itemName, int quantity);

        /// <summary>
        /// Get an item count
        /// </summary>
        /// <param name="itemType">the item</param>
        public int GetItemCount(string itemType);

        /// <summary>
        /// Get the equip items
        /// </summary>
        public List<EquipItem> GetEquipItems(bool filterEmpty);

        /// <summary>
        /// Get an item
        /// </summary>
        /// <param name="itemType">the item</param>
        public Item GetItem(string itemType);

        /// <summary>
        /// Filter an inventory content
        /// </summary>
        /// <param name="listToFill">the list to be filled</param>
        /// <param name="page">the page filter</param>
        /// <param name="countPerPage">the max number of items per list</param>
        /// <param name="itemTypes">the filtered item types</param>
        /// <param name="sort">true to sort</param>
        /// <returns>true if more content is still to be filtered</returns>
        public bool FilterItem(List<Item> listToFill, int page, int countPerPage, List<ItemType> itemTypes, bool sort);


        /// <summary>
        /// Return true if the hero as all familiar items
        /// </summary>
        public bool HasAllFamiliarItems();
    }
}
