// Part of the Android.Graphics stand-in (see Paint.cs): what Android's text drawing does with a TrueType font, to
// draw views' text on this host. The glyphs' outlines are read from the font (loca and glyf tables, simple and
// composite glyphs; a composite's scaled parts are placed unscaled) and filled into coverage (non-zero winding).
using System;
using System.Collections.Generic;

namespace Android.Graphics {
    internal sealed partial class FontMetrics {
        private const int SubRows = 4;

        /// <summary>
        /// The run of text at the size in pixels as rows of 8-bit coverage: as wide as its advance, as high as the
        /// font's ascent to descent, the baseline at Ascent × size / UnitsPerEm.
        /// </summary>
        internal byte[] Rasterize(string text, float size, out int width, out int height) {
            var scale = size / UnitsPerEm;
            var baseline = Ascent * scale;
            height = Math.Max(1, (int) Math.Ceiling((Ascent - Descent) * scale));
            var edges = new List<(float x0, float y0, float x1, float y1)>();
            float pen = 0;
            foreach (var c in text) {
                _glyphs.TryGetValue(c, out var glyph);
                // Each UTF-16 char is looked up and advanced on its own, with none of the kerning
                // or shaping Android's text layout applies. A character outside the BMP becomes
                // two lookups, and an unmapped char falls back to glyph 0.
                AddGlyph(glyph, (x, y) => (pen + x * scale, baseline - y * scale), edges, 0);
                pen += Advance(c) * scale;
            }
            width = Math.Max(1, (int) Math.Ceiling(pen));
            return Fill(edges, width, height);
        }

        private void AddGlyph(int glyph, Func<float, float, (float, float)> place, List<(float, float, float, float)> edges, int depth) {
            var loca = _tables["loca"];
            var shortOffsets = U16(_data, _tables["head"] + 50) == 0;
            var start = shortOffsets ? U16(_data, loca + glyph * 2) * 2 : (int) U32(_data, loca + glyph * 4);
            var end = shortOffsets ? U16(_data, loca + glyph * 2 + 2) * 2 : (int) U32(_data, loca + glyph * 4 + 4);
            if (end <= start || depth > 8) {
                return;
            }
            var at = _tables["glyf"] + start;
            var contours = (short) U16(_data, at);
            if (contours < 0) {
                AddComposite(at + 10, place, edges, depth);
                return;
            }
            var ends = new int[contours];
            for (var i = 0; i < contours; i++) {
                ends[i] = U16(_data, at + 10 + i * 2);
            }
            var count = contours == 0 ? 0 : ends[contours - 1] + 1;
            var p = at + 10 + contours * 2;
            p += 2 + U16(_data, p);
            var flags = new byte[count];
            for (var i = 0; i < count;) {
                var f = _data[p++];
                flags[i++] = f;
                if ((f & 8) != 0) {
                    for (int repeat = _data[p++]; repeat > 0 && i < count; repeat--) {
                        flags[i++] = f;
                    }
                }
            }
            var xs = new int[count];
            var ys = new int[count];
            p = ReadCoordinates(flags, xs, p, 2, 16);
            ReadCoordinates(flags, ys, p, 4, 32);
            var first = 0;
            foreach (var last in ends) {
                var points = new List<(float x, float y, bool on)>();
                for (var i = first; i <= last; i++) {
                    var (x, y) = place(xs[i], ys[i]);
                    points.Add((x, y, (flags[i] & 1) != 0));
                }
                AddContour(points, edges);
                first = last + 1;
            }
        }

        private void AddComposite(int p, Func<float, float, (float, float)> place, List<(float, float, float, float)> edges, int depth) {
            while (true) {
                var flags = U16(_data, p);
                var glyph = U16(_data, p + 2);
                int dx, dy;
                if ((flags & 1) != 0) {
                    dx = (short) U16(_data, p + 4);
                    dy = (short) U16(_data, p + 6);
                    p += 8;
                } else {
                    dx = (sbyte) _data[p + 4];
                    dy = (sbyte) _data[p + 5];
                    p += 6;
                }
                p += (flags & 8) != 0 ? 2 : (flags & 0x40) != 0 ? 4 : (flags & 0x80) != 0 ? 8 : 0;
                // Without the ARGS_ARE_XY_VALUES bit, the arguments are point numbers to be
                // matched. This stub places the part with no offset instead of aligning those
                // points as a TrueType rasterizer does.
                if ((flags & 2) == 0) {
                    dx = dy = 0;
                }
                AddGlyph(glyph, (x, y) => place(x + dx, y + dy), edges, depth + 1);
                if ((flags & 0x20) == 0) {
                    return;
                }
            }
        }

        private int ReadCoordinates(byte[] flags, int[] values, int p, int shortBit, int sameBit) {
            var value = 0;
            for (var i = 0; i < flags.Length; i++) {
                if ((flags[i] & shortBit) != 0) {
                    int delta = _data[p++];
                    value += (flags[i] & sameBit) != 0 ? delta : -delta;
                } else if ((flags[i] & sameBit) == 0) {
                    value += (short) U16(_data, p);
                    p += 2;
                }
                values[i] = value;
            }
            return p;
        }

        /// <summary>
        /// A closed contour of on-curve points and quadratic control points (two control points in a row imply an
        /// on-curve point between them), as line segments.
        /// </summary>
        private static void AddContour(List<(float x, float y, bool on)> points, List<(float, float, float, float)> edges) {
            if (points.Count < 2) {
                return;
            }
            var s = points.FindIndex(q => q.on);
            if (s < 0) {
                points.Insert(0, ((points[0].x + points[1].x) / 2, (points[0].y + points[1].y) / 2, true));
                s = 0;
            }
            var current = points[s];
            (float x, float y)? control = null;
            for (var k = 1; k <= points.Count; k++) {
                var q = points[(s + k) % points.Count];
                if (!q.on && control == null) {
                    control = (q.x, q.y);
                    continue;
                }
                var to = q.on ? (q.x, q.y) : ((control.Value.x + q.x) / 2, (control.Value.y + q.y) / 2);
                if (control == null) {
                    edges.Add((current.x, current.y, to.Item1, to.Item2));
                } else {
                    var (cx, cy) = control.Value;
                    float px = current.x, py = current.y;
                    for (var t = 1; t <= 8; t++) {
                        var u = t / 8f;
                        var nx = (1 - u) * (1 - u) * current.x + 2 * (1 - u) * u * cx + u * u * to.Item1;
                        var ny = (1 - u) * (1 - u) * current.y + 2 * (1 - u) * u * cy + u * u * to.Item2;
                        edges.Add((px, py, nx, ny));
                        px = nx;
                        py = ny;
                    }
                }
                current = (to.Item1, to.Item2, true);
                control = q.on ? null : (q.x, q.y);
            }
        }

        private static byte[] Fill(List<(float x0, float y0, float x1, float y1)> edges, int width, int height) {
            var cover = new float[width * height];
            var crossings = new List<(float x, int dir)>();
            for (var row = 0; row < height; row++) {
                for (var k = 0; k < SubRows; k++) {
                    var y = row + (k + 0.5f) / SubRows;
                    crossings.Clear();
                    foreach (var e in edges) {
                        if ((e.y0 <= y && y < e.y1) || (e.y1 <= y && y < e.y0)) {
                            crossings.Add((e.x0 + (y - e.y0) * (e.x1 - e.x0) / (e.y1 - e.y0), e.y1 > e.y0 ? 1 : -1));
                        }
                    }
                    crossings.Sort((a, b) => a.x.CompareTo(b.x));
                    var winding = 0;
                    for (var i = 0; i < crossings.Count - 1; i++) {
                        winding += crossings[i].dir;
                        if (winding == 0) {
                            continue;
                        }
                        var x0 = Math.Max(0, crossings[i].x);
                        var x1 = Math.Min(width, crossings[i + 1].x);
                        for (var x = (int) x0; x < x1; x++) {
                            cover[row * width + x] += Math.Min(x1, x + 1) - Math.Max(x0, x);
                        }
                    }
                }
            }
            var alpha = new byte[cover.Length];
            for (var i = 0; i < cover.Length; i++) {
                alpha[i] = (byte) Math.Min(255, cover[i] * 255 / SubRows);
            }
            return alpha;
        }
    }
}
