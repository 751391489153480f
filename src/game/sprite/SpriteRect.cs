namespace game.sprite
{
    /// <summary>
    /// The rectangle a sprite covers on screen, in whole units of the y-up space: Top is above
    /// Bottom.
    /// </summary>
    public class SpriteRect
    {
        public int Left { get; private set; }

        public int Bottom { get; private set; }

        public int Right { get; private set; }

        public int Top { get; private set; }

        public int Width => Right - Left;

        public int Height => Top - Bottom;

        public int CenterX => (Left + Right) / 2;

        public int CenterY => (Bottom + Top) / 2;

        public void Set(int left, int bottom, int right, int top)
        {
            Left = left;
            Bottom = bottom;
            Right = right;
            Top = top;
        }

        /// <summary>
        /// Whether the point lies inside, edges included.
        /// </summary>
        public bool Contains(int x, int y)
        {
            return x >= Left && x <= Right && y >= Bottom && y <= Top;
        }

        public bool Intersects(SpriteRect other)
        {
            return Left < other.Right && other.Left < Right && Bottom < other.Top && other.Bottom < Top;
        }

        public override string ToString()
        {
            return string.Format("[{0}, {1}, {2}, {3}]", Left, Bottom, Right, Top);
        }
    }
}
