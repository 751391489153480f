namespace game.interaction.behaviour
{
    /// <summary>
    /// How fast a being walks, from slow to absurdly fast; NORMAL is the usual walk speed.
    /// </summary>
    public enum SpeedType
    {
        SLOW, NORMAL, FAST, LUDICROUS
    }

    public static class SpeedTypeExtensions
    {
        /// <summary>
        /// Factor applied to the walk speed.
        /// </summary>
        public static float Factor(this SpeedType speedType)
        {
            switch (speedType)
            {
                case SpeedType.SLOW: return 0.5f;
                case SpeedType.FAST: return 1.5f;
                case SpeedType.LUDICROUS: return 4f;
                default: return 1f;
            }
        }
    }
}
