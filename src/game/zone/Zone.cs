using System;
using game.constants;

namespace game.zone
{
    /// <summary>
    /// One rectangle of an actor's (or a map's) zones, in world pixels with y up. It is defined by
    /// an offset and a size relative to its owner's position; UpdatePosition moves it.
    /// Occupied tiles are the tiles the rectangle covers (right and top edges excluded).
    /// </summary>
    public class Zone
    {
        public Zone(ZoneType type, ZoneShape shape, int offsetX, int offsetY, int width, int height)
        {
            Type = type;
            Shape = shape;
            OffsetX = offsetX;
            OffsetY = offsetY;
            Width = width;
            Height = height;
            UpdatePosition(0, 0);
        }

        public Zone(Zone zone) : this(zone.Type, zone.Shape, zone.OffsetX, zone.OffsetY, zone.Width, zone.Height)
        {
        }

        public ZoneType Type { get; set; }
        public ZoneShape Shape { get; set; }

        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public int Left { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Top { get; set; }
        public int CenterX { get; set; }
        public int CenterY { get; set; }

        /// <summary>
        /// The first and last tile covered on each axis.
        /// </summary>
        public int TileLeft { get; private set; }
        public int TileRight { get; private set; }
        public int TileBottom { get; private set; }
        public int TileTop { get; private set; }

        public Zones ParentZones { get; set; }

        public void UpdatePosition(int x, int y)
        {
            Left = x + OffsetX;
            Bottom = y + OffsetY;
            Right = Left + Width;
            Top = Bottom + Height;
            CenterX = Left + Width / 2;
            CenterY = Bottom + Height / 2;
            ComputeTiles();
        }

        /// <summary>
        /// Recomputes the covered tiles after the rectangle was edited, and the owner's list.
        /// </summary>
        public void ComputeOccupiedTilesCoordinates()
        {
            ComputeTiles();
            ParentZones?.ComputeOccupiedTilesCoordinates();
        }

        private void ComputeTiles()
        {
            TileLeft = Constants.ToTile(Left);
            TileBottom = Constants.ToTile(Bottom);
            TileRight = Math.Max(TileLeft, Constants.ToTile(Right - 1));
            TileTop = Math.Max(TileBottom, Constants.ToTile(Top - 1));
        }

        public bool Contains(int x, int y)
        {
            return x >= Left && x < Right && y >= Bottom && y < Top;
        }

        /// <summary>
        /// True when this zone moved by (offsetX, offsetY) pixels overlaps the other zone.
        /// </summary>
        public bool Intersects(int offsetX, int offsetY, Zone other)
        {
            return Left + offsetX < other.Right && Right + offsetX > other.Left &&
                   Bottom + offsetY < other.Top && Top + offsetY > other.Bottom;
        }

        public override string ToString()
        {
            return $"{Type} [{Left},{Bottom} - {Right},{Top}]";
        }
    }
}
