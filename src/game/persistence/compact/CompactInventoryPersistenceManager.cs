using System.Collections.Generic;
using System.Collections.ObjectModel;
using game.inventory;
using game.item;
using game.item.equip;
using game.logger;
using game.persistence.pojo;

namespace game.persistence.compact {

  /// <summary>
  /// The hero's inventory: the owned items (ItemManager's instances, whose Quantity is the owned
  /// count) and their saved form, one ItemPojo per item name.
  /// </summary>
  public class CompactInventoryPersistenceManager : IInventoryPersistenceManager {

    private static readonly Logger Logger = LogManager.GetLogger(typeof(CompactInventoryPersistenceManager));

    /// <summary>
    /// The saved items; replaced when a save is restored and refreshed from Items before a save.
    /// </summary>
    public Records<ItemPojo> Records { get; set; } = new Records<ItemPojo>();

    /// <summary>
    /// The owned items, in the order they were first got.
    /// </summary>
    public InventoryItems Items { get; } = new InventoryItems();

    public Item ChangeItem(Item item, int quantity) {
      if (item == null) {
        return null;
      }

      int owned = item.ChangeQuantity(quantity);
      if (owned > 0) {
        if (!Items.Contains(item)) {
          Items.Add(item);
        }
      } else {
        Items.Remove(item);
      }

      Logger.Debug("Inventory item {0} changed by {1} : {2}", item.Name, quantity, owned);
      return item;
    }

    public Item ChangeItem(string itemName, int quantity) {
      Item item = ItemManager.Instance.GetItem(itemName);
      if (item == null) {
        Logger.Warn("Unknown item {0}", itemName);
        return null;
      }

      return ChangeItem(item, quantity);
    }

    public int GetItemCount(string itemType) {
      Item item = ItemManager.Instance.GetItem(itemType);
      return item != null && Items.Contains(item) ? item.Quantity : 0;
    }

    /// <summary>
    /// Every equip item of the game, or only the owned ones when filterEmpty.
    /// </summary>
    public List<EquipItem> GetEquipItems(bool filterEmpty) {
      List<EquipItem> equipItems = new List<EquipItem>();
      foreach (Item item in ItemManager.Instance.Items) {
        if (item is EquipItem equipItem && (!filterEmpty || Items.Contains(item))) {
          equipItems.Add(equipItem);
        }
      }

      return equipItems;
    }

    /// <summary>
    /// The item of that name, owned or not (its Quantity tells), or null if the game has none.
    /// </summary>
    public Item GetItem(string itemType) {
      return ItemManager.Instance.GetItem(itemType);
    }

    /// <summary>
    /// Adds to listToFill the owned items of the given types (all types when none is given), page
    /// by page of countPerPage items, sorted by type then name when asked.
    /// </summary>
    public bool FilterItem(List<Item> listToFill, int page, int countPerPage, List<ItemType> itemTypes, bool sort) {
      List<Item> filtered = new List<Item>(Items.Count);
      foreach (Item item in Items) {
        if (item.Quantity > 0 && (itemTypes == null || itemTypes.Count == 0 || itemTypes.Contains(item.Type))) {
          filtered.Add(item);
        }
      }

      if (sort) {
        filtered.Sort(ItemComparer.Instance);
      }

      if (countPerPage <= 0) {
        listToFill.AddRange(filtered);
        return false;
      }

      int start = page * countPerPage;
      for (int i = start; i < start + countPerPage && i < filtered.Count; i++) {
        listToFill.Add(filtered[i]);
      }

      return start + countPerPage < filtered.Count;
    }

    /// <summary>
    /// True when the game has familiar items and the hero owns every one.
    /// </summary>
    public bool HasAllFamiliarItems() {
      bool any = false;
      foreach (Item item in ItemManager.Instance.Items) {
        if (item.Familiar) {
          if (item.Quantity <= 0 || !Items.Contains(item)) {
            return false;
          }
          any = true;
        }
      }

      return any;
    }
  }

  /// <summary>
  /// The owned items. Clearing it also empties the items (Reinit), so that a new game starts with
  /// nothing.
  /// </summary>
  public class InventoryItems : Collection<Item> {

    protected override void ClearItems() {
      foreach (Item item in this) {
        item.Reinit();
      }

      base.ClearItems();
    }
  }
}
