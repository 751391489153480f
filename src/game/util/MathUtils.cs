using System;
using System.Globalization;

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

    /// <summary>
    /// Clamps v to the range min..max.
    /// </summary>
    public static float Constraint(float v, float min, float max)
    {
        return v < min ? min : (v > max ? max : v);
    }

    /// <summary>
    /// Rounds a positive value up to the next whole number: 2.1 gives 3, 2 gives 2; zero and
    /// negative values give 0.
    /// </summary>
    public static int CeilPositive(float v)
    {
        if (v <= 0f)
        {
            return 0;
        }
        var truncated = (int) v;
        return truncated < v ? truncated + 1 : truncated;
    }

    /// <summary>
    /// Reads a time of subtitles and scrolls as milliseconds: "h:mm:ss.fff", "mm:ss.fff" or
    /// "ss.fff" (',' may stand for '.', the fraction is optional), or a plain number of
    /// milliseconds ("1500"). Null, empty or unreadable text gives 0.
    /// </summary>
    public static int GetIntFromTime(string time)
    {
        if (string.IsNullOrWhiteSpace(time))
        {
            return 0;
        }
        var text = time.Trim().Replace(',', '.');
        if (!text.Contains(':') && !text.Contains('.'))
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var ms) ? ms : 0;
        }
        var parts = text.Split(':');
        if (parts.Length > 3)
        {
            return 0;
        }
        double seconds = 0;
        foreach (var part in parts)
        {
            if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || value < 0)
            {
                return 0;
            }
            seconds = seconds * 60 + value;
        }
        return (int) Math.Round(seconds * 1000);
    }
}
