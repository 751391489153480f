using System;
using System.Collections.Generic;
using game.common;
using game.item.equip;
using game.item.food;
using game.logger;
using game.xml;

namespace game.item
{
    /// <summary>
    /// Keeps the game's items, one instance per name, read at boot from the items descriptor
    /// (Content/data/items):
    /// <code>
    /// &lt;items&gt;
    ///   &lt;item name="coffee" class="food" type="HEALTH" texture="item_coffee" max="9" health="10"/&gt;
    /// &lt;/items&gt;
    /// </code>
    /// class picks the kind (equip, food; none: a plain item), type is an
    /// ItemType (default: the kind's), texture the icon (default: the name), max the most the
    /// inventory holds (default: no limit), familiar marks the familiar items. The plainest
    /// descriptor is &lt;items/&gt;.
    /// </summary>
    public class ItemManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ItemManager));

        public static readonly string DescriptorPath = "{0}/data/items";

        private static readonly Lazy<ItemManager> Lazy = new Lazy<ItemManager>(() => new ItemManager());

        public static ItemManager Instance => Lazy.Value;

        private static readonly Dictionary<string, Func<Item>> Kinds = new Dictionary<string, Func<Item>>
        {
            { "equip", () => new EquipItem() },
            { "food", () => new FoodItem() },
        };

        private readonly Dictionary<string, Item> _items = new Dictionary<string, Item>();
        private readonly List<Item> _itemList = new List<Item>();

        /// <summary>
        /// Every item, in descriptor order.
        /// </summary>
        public List<Item> Items => _itemList;

        public void ParseItems()
        {
            Logger.Info("Parsing items descriptor");
            string descriptorPath = String.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info(" - descriptor path : {0}", descriptorPath);

            lock (_items)
            {
                _items.Clear();
                _itemList.Clear();
            }

            XmlParser.Parse(descriptorPath, node =>
            {
                if (node.Name != "item")
                {
                    return;
                }
                try
                {
                    Item item = CreateItem(node.GetAttribute("class"));
                    item.ImportAttributes(node);
                    if (string.IsNullOrEmpty(item.Name))
                    {
                        Logger.Warn("Item without a name skipped : {0}", node);
                        return;
                    }
                    lock (_items)
                    {
                        if (_items.TryGetValue(item.Name, out var previous))
                        {
                            _itemList.Remove(previous);
                        }
                        _items[item.Name] = item;
                        _itemList.Add(item);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while parsing items descriptor on node " + node);
                }
            }, null, (s, exception) => { Logger.Error(exception, s); });

            Logger.Info(" - {0} items", _itemList.Count);
        }

        private static Item CreateItem(string kind)
        {
            if (kind != null && Kinds.TryGetValue(kind, out var factory))
            {
                return factory();
            }
            if (kind != null)
            {
                Logger.Warn("Unknown item class {0}, a plain item is used", kind);
            }
            return new Item();
        }

        /// <summary>
        /// The item with this name, or null.
        /// </summary>
        public Item GetItem(string name)
        {
            if (name == null)
            {
                return null;
            }
            lock (_items)
            {
                return _items.TryGetValue(name, out var item) ? item : null;
            }
        }

        /// <summary>
        /// Every item back to its new game state (none owned), before a save is applied.
        /// </summary>
        public void ReinitItems()
        {
            lock (_items)
            {
                foreach (Item item in _itemList)
                {
                    item.Reinit();
                }
            }
        }
    }
}
