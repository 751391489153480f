namespace game.constants
{
    /// <summary>
    /// Sizes shared by the world code. World positions are in pixels of the virtual screen, with x
    /// to the right and y up; tile coordinates are the pixel position divided by the tile size
    /// (tile (0, 0) is the bottom-left tile of a map).
    /// </summary>
    public static class Constants
    {
        public const int TILE_SIZE = 16;

        /// <summary>
        /// Walk speed of a being in pixels per second, and the run factor.
        /// </summary>
        public const float WALK_SPEED = 60f;
        public const float RUN_FACTOR = 1.8f;

        /// <summary>
        /// Distance in pixels within which the hero can activate an object in front of it.
        /// </summary>
        public const int ACTIVATE_DISTANCE = 8;

        public static int ToTile(float pixel)
        {
            return (int)System.Math.Floor(pixel / TILE_SIZE);
        }
    }
}
