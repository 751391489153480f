using System.Collections.Generic;

namespace game.tile
{
    /// <summary>
    /// A layer of a map (a group of grids, e.g. "default"), its grids in drawing order.
    /// </summary>
    public class TileLayer
    {
        private readonly List<TileGrid> _tileGrids = new List<TileGrid>();

        public TileLayer(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<TileGrid> TileGrids => _tileGrids;

        public void AddTileGrid(TileGrid tileGrid)
        {
            tileGrid.ParentLayer = this;
            _tileGrids.Add(tileGrid);
        }

        /// <summary>
        /// The grid with this name, or null.
        /// </summary>
        public TileGrid GetTileGrid(string name)
        {
            return _tileGrids.Find(grid => grid.Name == name);
        }

        public override string ToString()
        {
            return $"{Name} ({_tileGrids.Count} grids)";
        }
    }
}
