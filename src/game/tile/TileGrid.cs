using System.Collections.Generic;
using game.sprite;

namespace game.tile
{
    /// <summary>
    /// A grid of a tile layer: the sprites of one map layer (tiles, or the actors of an object
    /// group), drawn together at a depth. Grids that hold moving things sort their sprites so the
    /// lower ones are drawn in front (ZOrdering).
    /// </summary>
    public class TileGrid
    {
        private readonly List<Sprite> _spriteList = new List<Sprite>();

        public TileGrid(string name, float depth)
        {
            Name = name;
            Depth = depth;
        }

        public string Name { get; }

        public float Depth { get; set; }

        public TileLayer ParentLayer { get; set; }

        public List<Sprite> SpriteList => _spriteList;

        public bool Visible { get; set; } = true;

        public bool Enabled { get; set; } = true;

        public bool ZOrdering { get; set; }

        public override string ToString()
        {
            return $"{ParentLayer?.Name}/{Name} ({_spriteList.Count} sprites)";
        }
    }
}
