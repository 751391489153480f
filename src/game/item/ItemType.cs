/*
 * Four item categories valued 0 to 3; IInventoryPersistenceManager.FilterItem accepts a list of
 * them.
 */
namespace game.item
{
    public enum ItemType
    {
        EQUIP, USE, HEALTH, MISC
    }
}
