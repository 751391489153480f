using System;
using System.IO;
using game.xml;
using game.xml.node;
using Microsoft.Xna.Framework.Content;

namespace game.texture
{
    /// <summary>
    /// Reads an atlas descriptor. The payload is an Xmlnode tree (the layout XmlContentReader
    /// reads), authored as:
    /// <code>
    /// &lt;atlas name="ui" width="1024" height="1024" manual="false"&gt;
    ///   &lt;texture name="ui_box_white" x="0" y="0" width="16" height="16"/&gt;
    ///   ...
    /// &lt;/atlas&gt;
    /// </code>
    /// x and y are measured from the top-left corner of the atlas image, in pixels. name defaults to
    /// the asset's file name; width and height default to the image size (known once it is loaded);
    /// manual defaults to false (a manual atlas is not loaded by the loading screen, only on first
    /// use). The image itself is the asset Content/atlas/&lt;name&gt;.
    /// The file may also be packed with game.xml.XmlContentReader: the manager loading it parses
    /// the Xmlnode tree with Parse (see DescriptorLoader).
    /// </summary>
    public class TextureAtlasContentReader : ContentTypeReader<TextureAtlas>
    {
        public const string ATLAS = "atlas";
        public const string TEXTURE = "texture";
        public const string NAME = "name";
        public const string X = "x";
        public const string Y = "y";
        public const string WIDTH = "width";
        public const string HEIGHT = "height";
        public const string MANUAL = "manual";

        protected override TextureAtlas Read(ContentReader input, TextureAtlas existingInstance)
        {
            var node = XmlnodeReader.Read(input);
            return Parse(node, Path.GetFileName(input.AssetName));
        }

        public static TextureAtlas Parse(Xmlnode node, string defaultName)
        {
            if (node.Name != ATLAS)
            {
                throw new InvalidDataException(string.Format("Atlas descriptor {0} starts with <{1}> instead of <{2}>", defaultName, node.Name, ATLAS));
            }

            var atlas = new TextureAtlas(node.GetAttribute(NAME, defaultName),
                node.GetIntAttribute(WIDTH, 0),
                node.GetIntAttribute(HEIGHT, 0),
                node.GetBoolAttribute(MANUAL, false));

            foreach (var child in node.Children)
            {
                if (child.Name != TEXTURE)
                {
                    continue;
                }

                var name = child.GetAttribute(NAME, null);
                if (string.IsNullOrEmpty(name))
                {
                    throw new InvalidDataException(string.Format("Atlas {0} has a texture without name: {1}", atlas.Name, child));
                }

                atlas.AddTexture(name,
                    child.GetIntAttribute(X, 0),
                    child.GetIntAttribute(Y, 0),
                    child.GetIntAttribute(WIDTH, 0),
                    child.GetIntAttribute(HEIGHT, 0));
            }

            return atlas;
        }
    }
}
