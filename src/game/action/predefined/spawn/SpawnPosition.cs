using game.constants;
using game.sprite;

namespace game.action.predefined.spawn
{
    /// <summary>
    /// Where an actor appears in a level: a tile (x to the right, y up, tile (0, 0) at the
    /// bottom-left of the map), a pixel offset inside it, and the orientation to face.
    /// </summary>
    public class SpawnPosition
    {
        public SpawnPosition(string map, int tileX, int tileY, int offsetX = 0, int offsetY = 0, OrientationType orientation = null)
        {
            Map = map;
            TileX = tileX;
            TileY = tileY;
            OffsetX = offsetX;
            OffsetY = offsetY;
            Orientation = orientation ?? OrientationType.DOWN;
        }

        public string Map { get; }
        public int TileX { get; }
        public int TileY { get; }
        public int OffsetX { get; }
        public int OffsetY { get; }
        public OrientationType Orientation { get; }

        public int PixelX => TileX * Constants.TILE_SIZE + OffsetX;
        public int PixelY => TileY * Constants.TILE_SIZE + OffsetY;

        public override string ToString()
        {
            return $"{Map} ({TileX},{TileY}) +({OffsetX},{OffsetY}) {Orientation}";
        }
    }
}
