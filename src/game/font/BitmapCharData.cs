using game.texture;

namespace game.font
{
    /// <summary>
    /// One glyph of a bitmap font: its region of the font page and its metrics. OffsetX is the
    /// gap before the glyph, OffsetY the distance from the top of the line to the top of the glyph,
    /// AdvanceX the width the glyph takes in a word, LineHeight the font's line height. An inline
    /// icon laid out as a glyph has IsTexture set.
    /// </summary>
    public class BitmapCharData : Texture
    {
        public char Char { get; set; }

        public int OffsetX { get; set; }

        public int OffsetY { get; set; }

        public int AdvanceX { get; set; }

        public int LineHeight { get; set; }

        /// <summary>
        /// In a fixed-width font, the glyph takes half a cell (latin letters and digits in CJK
        /// fonts).
        /// </summary>
        public bool Halfwidth { get; set; }

        public bool IsTexture { get; set; }
    }
}
