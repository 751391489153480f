/*
 * Converts between DateTime values and Unix-epoch milliseconds, giving local time on the way back.
 */
using System;

namespace game.util;

public static class TimeUtil
{
    public static long ToUnixTimeMilliseconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static long ToUnixTimeMilliseconds(this DateTime date)
    {
        // A DateTime of Unspecified kind is taken as local time here, so it is shifted by the
        // machine's offset.
        return new DateTimeOffset(date).ToUnixTimeMilliseconds();
    }

    public static DateTime FromUnixTimeMilliseconds(long milliseconds)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;
    }
}
