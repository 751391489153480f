namespace game.layer
{
    /// <summary>
    /// Depths of the world's drawing, from the back: sprites of a tile grid are sorted by depth,
    /// then (for grids that need z ordering) by their bottom edge, lower sprites in front.
    /// </summary>
    public static class LayerDepth
    {
        public const float BACKGROUND = 0f;
        public const float TILES = 10f;
        public const float ACTORS = 20f;
        public const float FOREGROUND = 30f;

        /// <summary>
        /// Depth step between two grids of a map, in map file order.
        /// </summary>
        public const float GRID_STEP = 1f;
    }
}
