// Stands in for Android.Graphics.Paint and Rect, as far as measuring text: the bounds of a run of text span its
// advance width at the paint's text size, read from the TrueType file's tables (head, hhea, hmtx, cmap). With no
// font file to read, text has no width.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Graphics {
    public class Paint : Java.Lang.Object {
        private Typeface _typeface;

        public float TextSize { get; set; } = 12;

        public void SetTypeface(Typeface typeface) {
            _typeface = typeface;
        }

        public void GetTextBounds(string text, int start, int end, Rect bounds) {
            var font = FontMetrics.Of(_typeface?.File ?? Typeface.DefaultFile);
            if (font == null) {
                bounds.Left = bounds.Right = 0;
                return;
            }
            var scale = TextSize / font.UnitsPerEm;
            long units = 0;
            for (var i = start; i < end; i++) {
                units += font.Advance(text[i]);
            }
            bounds.Left = 0;
            bounds.Right = (int) Math.Ceiling(units * scale);
        }
    }

    public class Rect : Java.Lang.Object {
        public int Left { get; set; }

        public int Right { get; set; }

        public int Width() {
            return Right - Left;
        }
    }

    /// <summary>
    /// The horizontal metrics of a TrueType font: units per em and each character's advance (through the Unicode
    /// BMP cmap, format 4); its ascent and descent, and its glyphs' outlines (GlyphOutlines.cs).
    /// </summary>
    internal sealed partial class FontMetrics {
        private static readonly Dictionary<string, FontMetrics> Cache = new Dictionary<string, FontMetrics>();

        private readonly ushort[] _advances;
        private readonly Dictionary<char, ushort> _glyphs = new Dictionary<char, ushort>();

        private readonly byte[] _data;
        private readonly Dictionary<string, int> _tables = new Dictionary<string, int>();

        private FontMetrics(byte[] data) {
            _data = data;
            var tables = _tables;
            var count = U16(data, 4);
            for (var i = 0; i < count; i++) {
                var record = 12 + i * 16;
                tables[System.Text.Encoding.ASCII.GetString(data, record, 4)] = (int) U32(data, record + 8);
            }
            UnitsPerEm = U16(data, tables["head"] + 18);
            Ascent = (short) U16(data, tables["hhea"] + 4);
            Descent = (short) U16(data, tables["hhea"] + 6);
            var metrics = U16(data, tables["hhea"] + 34);
            _advances = new ushort[metrics];
            for (var i = 0; i < metrics; i++) {
                _advances[i] = U16(data, tables["hmtx"] + i * 4);
            }
            ReadCmap(data, tables["cmap"]);
        }

        internal int UnitsPerEm { get; }

        /// <summary>
        /// Above and below the baseline, in font units (the descent is negative).
        /// </summary>
        internal int Ascent { get; }

        internal int Descent { get; }

        internal static FontMetrics Of(string file) {
            lock (Cache) {
                if (!Cache.TryGetValue(file, out var font)) {
                    font = File.Exists(file) ? new FontMetrics(File.ReadAllBytes(file)) : null;
                    Cache[file] = font;
                }
                return font;
            }
        }

        internal int Advance(char c) {
            _glyphs.TryGetValue(c, out var glyph);
            // Glyphs past the last long metric share its advance; glyph 0 is the font's "missing" glyph.
            return _advances[Math.Min(glyph, _advances.Length - 1)];
        }

        private void ReadCmap(byte[] data, int cmap) {
            var count = U16(data, cmap + 2);
            for (var i = 0; i < count; i++) {
                var record = cmap + 4 + i * 8;
                var platform = U16(data, record);
                var encoding = U16(data, record + 2);
                var table = cmap + (int) U32(data, record + 4);
                if (U16(data, table) != 4 || !(platform == 0 || (platform == 3 && encoding == 1))) {
                    continue;
                }
                var segments = U16(data, table + 6) / 2;
                var ends = table + 14;
                var starts = ends + segments * 2 + 2;
                var deltas = starts + segments * 2;
                var offsets = deltas + segments * 2;
                for (var s = 0; s < segments; s++) {
                    int end = U16(data, ends + s * 2);
                    int first = U16(data, starts + s * 2);
                    var delta = (short) U16(data, deltas + s * 2);
                    int rangeOffset = U16(data, offsets + s * 2);
                    for (var c = first; c <= end && c != 0xFFFF; c++) {
                        int glyph;
                        if (rangeOffset == 0) {
                            glyph = (c + delta) & 0xFFFF;
                        } else {
                            glyph = U16(data, offsets + s * 2 + rangeOffset + (c - first) * 2);
                            if (glyph != 0) {
                                glyph = (glyph + delta) & 0xFFFF;
                            }
                        }
                        _glyphs[(char) c] = (ushort) glyph;
                    }
                }
                return;
            }
        }

        private static ushort U16(byte[] data, int offset) {
            return (ushort) (data[offset] << 8 | data[offset + 1]);
        }

        private static uint U32(byte[] data, int offset) {
            return (uint) (data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }
    }
}
