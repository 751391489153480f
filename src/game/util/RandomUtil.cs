using System;

namespace game.util;

public static class RandomUtil
{
    /// <summary>
    /// A random value from 0 to max - 1.
    /// </summary>
    public static int Random(int max)
    {
        return System.Random.Shared.Next(max);
    }
}
