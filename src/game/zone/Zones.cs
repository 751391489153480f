using System.Collections;
using System.Collections.Generic;
using game.actor;
using game.component;
using game.util;
using Microsoft.Xna.Framework;

namespace game.zone
{
    /// <summary>
    /// The zones of one owner (an actor, or a static zone of a map), and the tiles they cover.
    /// </summary>
    public class Zones : IEnumerable<Zone>
    {
        private readonly List<Zone> _zones = new List<Zone>();

        public Zones(Actor parentActor = null)
        {
            ParentActor = parentActor;
            OccupiedTilesCoordinates = new ListArrayPoints("Zones_OccupiedTiles");
        }

        /// <summary>
        /// The actor these zones belong to; null for a map's static zones.
        /// </summary>
        public Actor ParentActor { get; set; }

        /// <summary>
        /// The distinct tiles (x, y) covered by the zones, refreshed when the zones move.
        /// </summary>
        public ListArrayPoints OccupiedTilesCoordinates { get; }

        public int Count => _zones.Count;

        public Zone this[int index] => _zones[index];

        public void Add(Zone zone)
        {
            zone.ParentZones = this;
            _zones.Add(zone);
            ComputeOccupiedTilesCoordinates();
        }

        public void Clear()
        {
            _zones.Clear();
            OccupiedTilesCoordinates.Clear();
        }

        /// <summary>
        /// Moves every zone to its offset from the owner's position (x, y).
        /// </summary>
        public void UpdatePosition(int x, int y)
        {
            for (int i = 0; i < _zones.Count; i++)
            {
                _zones[i].UpdatePosition(x, y);
            }
            ComputeOccupiedTilesCoordinates();
        }

        public void ComputeOccupiedTilesCoordinates()
        {
            OccupiedTilesCoordinates.Clear();
            for (int i = 0; i < _zones.Count; i++)
            {
                Zone zone = _zones[i];
                for (int tileX = zone.TileLeft; tileX <= zone.TileRight; tileX++)
                {
                    for (int tileY = zone.TileBottom; tileY <= zone.TileTop; tileY++)
                    {
                        if (!ContainsTile(tileX, tileY))
                        {
                            OccupiedTilesCoordinates.Add(tileX, tileY);
                        }
                    }
                }
            }
        }

        public bool ContainsTile(int tileX, int tileY)
        {
            for (int i = 0; i < OccupiedTilesCoordinates.Count; i++)
            {
                OccupiedTilesCoordinates.Get(i, out int x, out int y);
                if (x == tileX && y == tileY)
                {
                    return true;
                }
            }
            return false;
        }

        public bool Contains(int x, int y)
        {
            for (int i = 0; i < _zones.Count; i++)
            {
                if (_zones[i].Contains(x, y))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when one zone of a, moved by (offsetX, offsetY) pixels, overlaps one zone of b.
        /// </summary>
        public static bool IsZonesColliding(Zones a, int offsetX, int offsetY, Zones b)
        {
            if (a == null || b == null)
            {
                return false;
            }
            for (int i = 0; i < a._zones.Count; i++)
            {
                for (int j = 0; j < b._zones.Count; j++)
                {
                    if (a._zones[i].Intersects(offsetX, offsetY, b._zones[j]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when a tile of a (moved by offsetTileX/Y tiles) is a tile of b (moved by
        /// offsetTileX2/Y2). With a range test, every offset of a between 0 and the given one is
        /// tried, which covers the path of a move.
        /// </summary>
        public static bool IsZonesOccupiedTilesCollide(Zones a, int offsetTileX, int offsetTileY, Zones b, int offsetTileX2, int offsetTileY2, bool rangeTest)
        {
            if (a == null || b == null)
            {
                return false;
            }
            if (!rangeTest)
            {
                return IsTilesCollide(a, offsetTileX, offsetTileY, b, offsetTileX2, offsetTileY2);
            }
            int startX = offsetTileX >= 0 ? 0 : offsetTileX;
            int endX = offsetTileX >= 0 ? offsetTileX : 0;
            int startY = offsetTileY >= 0 ? 0 : offsetTileY;
            int endY = offsetTileY >= 0 ? offsetTileY : 0;
            for (int x = startX; x <= endX; x++)
            {
                for (int y = startY; y <= endY; y++)
                {
                    if (IsTilesCollide(a, x, y, b, offsetTileX2, offsetTileY2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool IsTilesCollide(Zones a, int offsetX, int offsetY, Zones b, int offsetX2, int offsetY2)
        {
            for (int i = 0; i < a.OccupiedTilesCoordinates.Count; i++)
            {
                a.OccupiedTilesCoordinates.Get(i, out int ax, out int ay);
                ax += offsetX;
                ay += offsetY;
                for (int j = 0; j < b.OccupiedTilesCoordinates.Count; j++)
                {
                    b.OccupiedTilesCoordinates.Get(j, out int bx, out int by);
                    if (ax == bx + offsetX2 && ay == by + offsetY2)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Draws the zones' outlines (moved by the offset) when debug drawing is on; with
        /// withTiles the covered tiles are outlined too.
        /// </summary>
        public void VisualDebug(int offsetX, int offsetY, bool withTiles, Color color)
        {
            VisualDebugComponent debug = VisualDebugComponent.Instance;
            for (int i = 0; i < _zones.Count; i++)
            {
                Zone zone = _zones[i];
                debug.DrawRectOutline(zone.Left + offsetX, zone.Bottom + offsetY, zone.Right + offsetX, zone.Top + offsetY, color);
            }
            if (withTiles)
            {
                int size = constants.Constants.TILE_SIZE;
                for (int i = 0; i < OccupiedTilesCoordinates.Count; i++)
                {
                    OccupiedTilesCoordinates.Get(i, out int x, out int y);
                    debug.DrawRectOutline(x * size + offsetX, y * size + offsetY, (x + 1) * size + offsetX, (y + 1) * size + offsetY, color * 0.5f);
                }
            }
        }

        public IEnumerator<Zone> GetEnumerator()
        {
            return _zones.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
