using System.Collections.Generic;
using game.texture;

namespace game.font
{
    /// <summary>
    /// A bitmap font: its glyphs, all cut from one page image (Atlas, whose image the loader sets
    /// once loaded), and its line metrics. LineHeight is the height of a line box, UiHeight the step
    /// between two lines of UI text.
    /// </summary>
    public class BitmapFontData
    {
        private readonly Dictionary<char, BitmapCharData> _chars = new Dictionary<char, BitmapCharData>();

        public BitmapFontData(string name, TextureAtlas atlas)
        {
            Name = name;
            Atlas = atlas;
        }

        public string Name { get; private set; }

        public TextureAtlas Atlas { get; private set; }

        public int LineHeight { get; set; }

        public int UiHeight { get; set; }

        /// <summary>
        /// Fixed-width fonts (CJK) lay every glyph in a cell of FixedWidth, half a cell for
        /// half-width glyphs.
        /// </summary>
        public bool HasFixedWidth => FixedWidth > 0;

        public int FixedWidth { get; set; }

        /// <summary>
        /// Lines may break after any glyph, not only at spaces and punctuation (languages written
        /// without spaces).
        /// </summary>
        public bool WordBreak { get; set; }

        public int CharCount => _chars.Count;

        public void AddChar(BitmapCharData charData)
        {
            _chars[charData.Char] = charData;
            Atlas.AddTexture(charData);
        }

        /// <summary>
        /// The glyph for this character, or null when the font has none.
        /// </summary>
        public BitmapCharData GetChar(char c)
        {
            _chars.TryGetValue(c, out var charData);
            return charData;
        }

        public override string ToString()
        {
            return string.Format("{0} [{1} chars, line height {2}, ui height {3}]", Name, _chars.Count, LineHeight, UiHeight);
        }
    }
}
