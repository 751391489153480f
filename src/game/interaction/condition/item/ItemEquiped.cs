/*
 * Condition comparing the hero's equipped item with the item attribute by equality, fetching the
 * hero through the interactives component on every test. When no hero is returned the left side is
 * null, so the test fails unless Item is null too.
 */
using game.actor;
using game.component;
using game.xml;

namespace game.interaction.condition.item
{
    /// <summary>
    /// Holds when the hero has the item in hand.
    /// </summary>
    public class ItemEquiped : InteractionCondition
    {
        public ItemEquiped() : base(ConditionType.ITEM_EQUIPED)
        {
        }

        public string Item { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Item = node.GetAttribute("item");
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            return InteractivesComponent.Instance.GetHero(false)?.EquipedItem == Item;
        }
    }
}
