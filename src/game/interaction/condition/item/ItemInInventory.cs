/*
 * Condition that asks the persisted inventory for the item's count on every test and holds once
 * that count reaches Quantity. For example, quantity="3" fails with 2 held and passes with 3 or
 * more.
 */
using game.actor;
using game.persistence;
using game.xml;

namespace game.interaction.condition.item
{
    /// <summary>
    /// Holds when the inventory has at least Quantity (default 1) of the item.
    /// </summary>
    public class ItemInInventory : InteractionCondition
    {
        public ItemInInventory() : base(ConditionType.ITEM_IN_INVENTORY)
        {
        }

        public string Item { get; set; }

        public int Quantity { get; set; } = 1;

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Item = node.GetAttribute("item");
            // A quantity of 0 makes the test pass for any count of zero or more.
            Quantity = node.GetIntAttribute("quantity", 1);
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            return PersistenceManager.Instance.InventoryPersistenceManager.GetItemCount(Item) >= Quantity;
        }
    }
}
