using System.Collections.Generic;

namespace game.sprite
{
    /// <summary>
    /// The direction a sprite faces, as a fixed set of instances compared by reference. The y axis
    /// points up: UP is (0, 1).
    /// </summary>
    public sealed class OrientationType
    {
        public static readonly OrientationType DOWN = new OrientationType("DOWN", 0, -1);
        public static readonly OrientationType UP = new OrientationType("UP", 0, 1);
        public static readonly OrientationType LEFT = new OrientationType("LEFT", -1, 0);
        public static readonly OrientationType RIGHT = new OrientationType("RIGHT", 1, 0);

        public static readonly IReadOnlyList<OrientationType> Values = new[] { DOWN, UP, LEFT, RIGHT };

        private OrientationType(string name, int xOrientation, int yOrientation)
        {
            Name = name;
            XOrientation = xOrientation;
            YOrientation = yOrientation;
        }

        public string Name { get; }

        public int XOrientation { get; }

        public int YOrientation { get; }

        public bool IsVertical()
        {
            return this == UP || this == DOWN;
        }

        public bool IsHorizontal()
        {
            return this == LEFT || this == RIGHT;
        }

        public OrientationType GetOpposedOrientation()
        {
            if (this == UP) return DOWN;
            if (this == DOWN) return UP;
            if (this == LEFT) return RIGHT;
            return LEFT;
        }

        /// <summary>
        /// The orientation with this name (any letter case), or null.
        /// </summary>
        public static OrientationType FromName(string name)
        {
            if (name == null) return null;
            foreach (var orientation in Values)
            {
                if (string.Equals(orientation.Name, name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return orientation;
                }
            }

            return null;
        }

        /// <summary>
        /// The orientation for a move of (x, y), each -1, 0 or 1. A diagonal takes its horizontal
        /// part; (0, 0) gives null.
        /// </summary>
        public static OrientationType FromVector(int x, int y)
        {
            if (x < 0) return LEFT;
            if (x > 0) return RIGHT;
            if (y > 0) return UP;
            if (y < 0) return DOWN;
            return null;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
