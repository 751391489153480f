using System.Globalization;
using Microsoft.Xna.Framework;

namespace game.util;

public static class ColorUtil
{
    /// <summary>
    /// Reads a colour written as RRGGBB or RRGGBBAA, with or without a leading '#'.
    /// </summary>
    public static Color ImportColor(string value, Color defaultValue)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return defaultValue;
        }
        var hex = value.Trim().TrimStart('#');
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgba))
        {
            return defaultValue;
        }
        if (hex.Length == 6)
        {
            rgba = (rgba << 8) | 0xFF;
        }
        return new Color((int) (rgba >> 24), (int) ((rgba >> 16) & 0xFF), (int) ((rgba >> 8) & 0xFF), (int) (rgba & 0xFF));
    }

    /// <summary>
    /// Reads a colour written as RRGGBB or RRGGBBAA (a leading '#' is allowed); unreadable text
    /// gives opaque white.
    /// </summary>
    public static Color ImportHexColor(string hex)
    {
        return ImportColor(hex, Color.White);
    }

    /// <summary>
    /// Reads a colour written as RRGGBB or RRGGBBAA; unreadable text gives defaultValue.
    /// </summary>
    public static Color ImportHexColor(string hex, Color defaultValue)
    {
        return ImportColor(hex, defaultValue);
    }
}
