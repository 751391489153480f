using Microsoft.Xna.Framework;

namespace game.debug
{
    /// <summary>
    /// A line or rectangle outline to draw over the world for one frame, in world pixels (y up).
    /// </summary>
    public struct DebugShape
    {
        public DebugShapeType Type;
        public float X1;
        public float Y1;
        public float X2;
        public float Y2;
        public Color Color;

        public static DebugShape Line(float x1, float y1, float x2, float y2, Color color)
        {
            return new DebugShape { Type = DebugShapeType.LINE, X1 = x1, Y1 = y1, X2 = x2, Y2 = y2, Color = color };
        }

        public static DebugShape RectOutline(float left, float bottom, float right, float top, Color color)
        {
            return new DebugShape { Type = DebugShapeType.RECT_OUTLINE, X1 = left, Y1 = bottom, X2 = right, Y2 = top, Color = color };
        }
    }

    public enum DebugShapeType
    {
        LINE, RECT_OUTLINE
    }
}
