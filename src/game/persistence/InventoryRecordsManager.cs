using System.Collections.Generic;
using game.item;
using game.logger;
using game.persistence.pojo;

namespace game.persistence
{
    /// <summary>
    /// Copies the inventory between the live items and their saved records.
    /// </summary>
    public static class InventoryRecordsManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InventoryRecordsManager));

        /// <summary>
        /// Before a save: one record per owned item.
        /// </summary>
        public static void UpdateStateFromItems(Records<ItemPojo> records, ICollection<Item> items)
        {
            records.Clear();
            foreach (Item item in items)
            {
                if (item.Quantity <= 0)
                {
                    continue;
                }

                records[item.Name] = new ItemPojo
                {
                    Name = item.Name,
                    Quantity = item.Quantity,
                    ExtraValue1 = item.ExtraValue1,
                    ExtraValue2 = item.ExtraValue2,
                    ExtraValue3 = item.ExtraValue3,
                    FirstInstanceTime = item.FirstInstanceTime
                };
            }
        }

        /// <summary>
        /// After a restore (the items were reinitialised): the inventory becomes the saved one. Items
        /// the game no longer has are skipped.
        /// </summary>
        public static void UpdateItemsFromState(Records<ItemPojo> records, ICollection<Item> items)
        {
            items.Clear();
            foreach (ItemPojo pojo in records.Entries)
            {
                Item item = ItemManager.Instance.GetItem(pojo.Name);
                if (item == null)
                {
                    Logger.Warn("Saved item {0} does not exist, skipped", pojo.Name);
                    continue;
                }

                item.Quantity = pojo.Quantity;
                item.ExtraValue1 = pojo.ExtraValue1;
                item.ExtraValue2 = pojo.ExtraValue2;
                item.ExtraValue3 = pojo.ExtraValue3;
                item.FirstInstanceTime = pojo.FirstInstanceTime;
                if (item.Quantity > 0 && !items.Contains(item))
                {
                    items.Add(item);
                }
            }
        }
    }
}
