using System.Collections.Generic;

namespace game.text
{
    /// <summary>
    /// The texts of one bundle file in one locale, by key.
    /// </summary>
    public class TextBundle : Dictionary<string, string>
    {
    }
}
