using System;

namespace game.util;

public static class TimeUtil
{
    public static long ToUnixTimeMilliseconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
