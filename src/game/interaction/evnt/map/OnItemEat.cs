namespace game.interaction.evnt.map
{
    /// <summary>
    /// Fired when the hero eats an item, before the item is used up: an action that throws
    /// cancels the eat.
    /// </summary>
    public class OnItemEat : MapEvent
    {
        public OnItemEat() : base(MapEventType.ON_ITEM_EAT)
        {
        }
    }
}
