/*
 * Nine map events valued 0 to 8, with ON_BEFORE_START first and ON_UPDATE last.
 */
namespace game.interaction.evnt.map
{
    public enum MapEventType
    {
        ON_BEFORE_START,
        ON_START, ON_END,
        ON_ITEM_EQUIP, ON_ITEM_UNEQUIP, ON_ITEM_USE, ON_ITEM_EAT,
        ON_JAVA_EVENT, ON_UPDATE
    }


}
