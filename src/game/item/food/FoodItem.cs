using System;
using game.actor;
using game.interaction.evnt.map;
using game.level;
using game.logger;
using game.xml;

namespace game.item.food
{
    /// <summary>
    /// Something to eat: eating it (ON_ITEM_EAT) gives back Health points.
    /// </summary>
    public class FoodItem : Item
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(FoodItem));

        public FoodItem()
        {
            Type = ItemType.HEALTH;
        }

        public int Health { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            Health = node.GetIntAttribute("health", 0);
        }

        /// <summary>
        /// Eats one: the level's ON_ITEM_EAT scripts run first, and a script that throws a
        /// FormatException cancels the meal (the elevator forbids eating so). Returns whether it
        /// was eaten.
        /// </summary>
        public bool Eat(Being eater)
        {
            if (Quantity <= 0)
            {
                return false;
            }
            try
            {
                LevelComponent.Instance.CurrentMap?.GetEventForType(MapEventType.ON_ITEM_EAT)?.Resolve(eater, eater);
            }
            catch (FormatException)
            {
                Logger.Info("Eating {0} cancelled by the level", Name);
                return false;
            }
            ChangeQuantity(-1);
            if (eater != null)
            {
                eater.Health = Math.Min(100, eater.Health + Health);
            }
            return true;
        }
    }
}
