namespace game.util;

public static class MathUtils
{
    /// <summary>
    /// Clamps v to the range min..max.
    /// </summary>
    public static int Constraint(int v, int min, int max)
    {
        return v < min ? min : (v > max ? max : v);
    }
}
