using System.Collections.Generic;
using game.zone;

namespace game.manager
{
    /// <summary>
    /// A grid of cells, each SectorTileSize x SectorTileSize tiles, holding the zones whose
    /// occupied tiles fall in the cell. Cells are indexed like SectorsManager does: tile / size,
    /// rounded toward zero. Updatable sectors remember where each zones object was put, so
    /// UpdateZones can move it after its owner moved.
    /// </summary>
    public class Sectors
    {
        public const int DEFAULT_SECTOR_TILE_SIZE = 2;

        private static readonly List<Zones> Empty = new List<Zones>(0);

        private List<Zones>[,] _cells = new List<Zones>[0, 0];
        private readonly Dictionary<Zones, List<long>> _zonesCells = new Dictionary<Zones, List<long>>();

        public Sectors(int sectorTileSize = DEFAULT_SECTOR_TILE_SIZE)
        {
            SectorTileSize = sectorTileSize;
        }

        public int SectorTileSize { get; }

        /// <summary>
        /// Whether zones may move after being added (interactive zones) rather than stay put (map
        /// zones).
        /// </summary>
        public bool Updatable { get; set; }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void Init(int width, int height)
        {
            Width = width;
            Height = height;
            _cells = new List<Zones>[width, height];
            _zonesCells.Clear();
        }

        public void Reset()
        {
            Init(0, 0);
        }

        public void AddZones(Zones zones)
        {
            if (zones == null)
            {
                return;
            }
            List<long> cells = Updatable ? new List<long>() : null;
            for (int i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
            {
                zones.OccupiedTilesCoordinates.Get(i, out int tileX, out int tileY);
                int sectorX = tileX / SectorTileSize;
                int sectorY = tileY / SectorTileSize;
                if (!IsInside(sectorX, sectorY))
                {
                    continue;
                }
                List<Zones> list = _cells[sectorX, sectorY];
                if (list == null)
                {
                    list = new List<Zones>();
                    _cells[sectorX, sectorY] = list;
                }
                if (!list.Contains(zones))
                {
                    list.Add(zones);
                    cells?.Add(Key(sectorX, sectorY));
                }
            }
            if (cells != null)
            {
                _zonesCells[zones] = cells;
            }
        }

        public void RemoveZones(Zones zones)
        {
            if (zones == null)
            {
                return;
            }
            if (_zonesCells.TryGetValue(zones, out List<long> cells))
            {
                foreach (long key in cells)
                {
                    _cells[(int)(key >> 32), (int)key]?.Remove(zones);
                }
                _zonesCells.Remove(zones);
            }
            else
            {
                // Not tracked (not updatable): search the cells it covers now.
                for (int i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
                {
                    zones.OccupiedTilesCoordinates.Get(i, out int tileX, out int tileY);
                    int sectorX = tileX / SectorTileSize;
                    int sectorY = tileY / SectorTileSize;
                    if (IsInside(sectorX, sectorY))
                    {
                        _cells[sectorX, sectorY]?.Remove(zones);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the zones to the cells of their current tiles.
        /// </summary>
        public void UpdateZones(Zones zones)
        {
            RemoveZones(zones);
            AddZones(zones);
        }

        /// <summary>
        /// The zones in a cell; an empty list for a cell outside the grid.
        /// </summary>
        public List<Zones> GetZones(int sectorX, int sectorY)
        {
            if (!IsInside(sectorX, sectorY))
            {
                return Empty;
            }
            return _cells[sectorX, sectorY] ?? Empty;
        }

        private bool IsInside(int sectorX, int sectorY)
        {
            return sectorX >= 0 && sectorY >= 0 && sectorX < Width && sectorY < Height;
        }

        private static long Key(int x, int y)
        {
            return ((long)x << 32) | (uint)y;
        }
    }
}
