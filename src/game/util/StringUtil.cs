/*
 * Upper-cases a string's first character with the current culture, returning null or empty input
 * unchanged.
 */
namespace game.util;

public static class StringUtil
{
    public static string CapitalizeFirstLetter(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return char.ToUpper(text[0]) + text.Substring(1);
    }
}
