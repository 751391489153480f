namespace game.fx
{
    /// <summary>
    /// Actor effects; the same four kinds as the light effects.
    /// </summary>
    public enum ActorFxType
    {
        PULSE, MOVE, COLOR_CHANGE, BLINK
    }
}
