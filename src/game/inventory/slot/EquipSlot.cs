namespace game.inventory.slot
{
    /// <summary>
    /// Where the hero carries an equip item: in hand (a light, a tool) or worn.
    /// </summary>
    public enum EquipSlot
    {
        HAND, BODY
    }
}
