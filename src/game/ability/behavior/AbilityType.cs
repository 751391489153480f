namespace game.ability.behavior
{
    /// <summary>
    /// What the hero can do besides walking; scripts may prevent each of them (HERO_STATE_RUN,
    /// HERO_PREVENT_EQUIP...).
    /// </summary>
    public enum AbilityType
    {
        RUN, CROUCH, SWIM, EQUIP, INVENTORY
    }
}
