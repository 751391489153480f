/*
 * Two script actions that change the hero's inventory through the persisted inventory manager's
 * ChangeItem, which takes a signed count. Adding passes Quantity and removing passes its negation.
 * Each reads the item name and a quantity defaulting to 1 from its XML node, and runs its children
 * right after the change.
 */
using game.actor;
using game.persistence;
using game.xml;

namespace game.interaction.action.item
{
    /// <summary>
    /// Gives the hero Quantity (default 1) of an item, then runs the children.
    /// </summary>
    public class ItemAddInventory : InteractionAction
    {
        public ItemAddInventory() : base(InteractionActionType.ITEM_ADD_INVENTORY)
        {
        }

        public string Item { get; set; }

        public int Quantity { get; set; } = 1;

        public override void ImportAttributes(Xmlnode node)
        {
            Item = node.GetAttribute("item");
            // A quantity of 0 still calls ChangeItem, with a change of zero.
            Quantity = node.GetIntAttribute("quantity", 1);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(Item, Quantity);
            ResolveChildren(activator, activated);
        }
    }

    /// <summary>
    /// Takes Quantity (default 1) of an item from the hero, then runs the children.
    /// </summary>
    public class ItemRemoveInventory : InteractionAction
    {
        public ItemRemoveInventory() : base(InteractionActionType.ITEM_REMOVE_INVENTORY)
        {
        }

        public string Item { get; set; }

        public int Quantity { get; set; } = 1;

        public override void ImportAttributes(Xmlnode node)
        {
            Item = node.GetAttribute("item");
            Quantity = node.GetIntAttribute("quantity", 1);
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            // quantity="3" becomes ChangeItem(item, -3), and a negative quantity attribute turns
            // into a positive change.
            PersistenceManager.Instance.InventoryPersistenceManager.ChangeItem(Item, -Quantity);
            ResolveChildren(activator, activated);
        }
    }
}
