using System.IO;
using game.xml;
using game.xml.node;
using Microsoft.Xna.Framework.Content;

namespace game.font
{
    /// <summary>
    /// Reads a bitmap font descriptor, the asset Content/fonts/&lt;name&gt;; its page image is the
    /// asset Content/fonts/_&lt;name&gt;. The payload is an Xmlnode tree (the layout XmlContentReader
    /// reads) in the BMFont XML layout, so a BMFont-style generator's output can be packed as it is:
    /// <code>
    /// &lt;font uiHeight="12" fixedWidth="0" wordBreak="false"&gt;
    ///   &lt;common lineHeight="12" scaleW="256" scaleH="256"/&gt;
    ///   &lt;chars&gt;
    ///     &lt;char id="65" x="0" y="0" width="6" height="9" xoffset="1" yoffset="3" xadvance="7"/&gt;
    ///     ...
    ///   &lt;/chars&gt;
    /// &lt;/font&gt;
    /// </code>
    /// id is the character code; x, y (from the page's top-left corner), width and height its
    /// region of the page; xoffset the gap before the glyph (the layout places a glyph
    /// xoffset + width after the previous one); yoffset the distance from the top of the line to
    /// the top of the glyph; xadvance its width in a word. halfwidth="true" marks half-cell glyphs
    /// of fixed-width fonts. The root's attributes are this game's: uiHeight (the step between
    /// lines, default lineHeight), fixedWidth (cell width, 0 = proportional) and wordBreak
    /// (break lines after any glyph). The &lt;common&gt; values may also be put on the root; the
    /// BMFont &lt;info&gt; and &lt;pages&gt; nodes are ignored.
    /// The file may also be packed with game.xml.XmlContentReader: the manager loading it parses
    /// the Xmlnode tree with Parse (see DescriptorLoader).
    /// </summary>
    public class BitmapFontContentReader : ContentTypeReader<BitmapFontData>
    {
        protected override BitmapFontData Read(ContentReader input, BitmapFontData existingInstance)
        {
            return Parse(XmlnodeReader.Read(input), Path.GetFileName(input.AssetName));
        }

        public static BitmapFontData Parse(Xmlnode root, string name)
        {
            if (root.Name != "font")
            {
                throw new InvalidDataException(string.Format("Font descriptor {0} starts with <{1}> instead of <font>", name, root.Name));
            }

            var common = root;
            foreach (var child in root.Children)
            {
                if (child.Name == "common")
                {
                    common = child;
                }
            }

            int lineHeight = root.GetIntAttribute("lineHeight", common.GetIntAttribute("lineHeight", 0));
            int width = root.GetIntAttribute("scaleW", common.GetIntAttribute("scaleW", 0));
            int height = root.GetIntAttribute("scaleH", common.GetIntAttribute("scaleH", 0));

            var atlas = new game.texture.TextureAtlas("_" + name, width, height, false);
            var font = new BitmapFontData(name, atlas)
            {
                LineHeight = lineHeight,
                UiHeight = root.GetIntAttribute("uiHeight", lineHeight),
                FixedWidth = root.GetIntAttribute("fixedWidth", 0),
                WordBreak = root.GetBoolAttribute("wordBreak", false)
            };

            AddChars(font, root);
            return font;
        }

        private static void AddChars(BitmapFontData font, Xmlnode node)
        {
            foreach (var child in node.Children)
            {
                if (child.Name == "char")
                {
                    int id = child.GetIntAttribute("id", -1);
                    if (id < 0 || id > char.MaxValue)
                    {
                        continue;
                    }

                    var charData = new BitmapCharData
                    {
                        Char = (char) id,
                        Name = font.Name + "_" + id,
                        TextureAtlas = font.Atlas,
                        X = child.GetIntAttribute("x", 0),
                        Y = child.GetIntAttribute("y", 0),
                        Width = child.GetIntAttribute("width", 0),
                        Height = child.GetIntAttribute("height", 0),
                        OffsetX = child.GetIntAttribute("xoffset", 0),
                        OffsetY = child.GetIntAttribute("yoffset", 0),
                        AdvanceX = child.GetIntAttribute("xadvance", 0),
                        LineHeight = font.LineHeight,
                        Halfwidth = child.GetBoolAttribute("halfwidth", false)
                    };
                    charData.ComputeTextureCoordinates();
                    font.AddChar(charData);
                }
                else if (child.Children.Count > 0)
                {
                    AddChars(font, child);
                }
            }
        }
    }
}
