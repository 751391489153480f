using System.Collections.Generic;
using System.IO;
using game.logger;
using game.sprite;
using game.xml;
using game.xml.node;
using Microsoft.Xna.Framework.Content;

namespace game.texture
{
    /// <summary>
    /// Reads a texture pack descriptor: one or more packs, whose frames name texture regions of
    /// the atlases (TextureManager must have read the atlas descriptors first). The payload is an
    /// Xmlnode tree (the layout XmlContentReader reads), authored as:
    /// <code>
    /// &lt;texturepacks&gt;
    ///   &lt;texturepack id="hero_walk" frame_time="100" loop="true"&gt;
    ///     &lt;orientation name="DOWN"&gt;
    ///       &lt;frame texture="hero_walk_down_0"/&gt;
    ///       &lt;frame texture="hero_walk_down_1" time="150"/&gt;
    ///     &lt;/orientation&gt;
    ///     &lt;orientation name="RIGHT"&gt;...&lt;/orientation&gt;
    ///     &lt;orientation name="LEFT" mirror="RIGHT"/&gt;
    ///   &lt;/texturepack&gt;
    ///   &lt;texturepack id="fountain"&gt;
    ///     &lt;frame texture="fountain_0"/&gt;&lt;frame texture="fountain_1"/&gt;
    ///   &lt;/texturepack&gt;
    /// &lt;/texturepacks&gt;
    /// </code>
    /// A single &lt;texturepack&gt; may also be the root. Orientation names are DOWN, UP, LEFT and
    /// RIGHT; mirror reuses another orientation's frames drawn mirrored (declare it after that
    /// orientation). Frames directly under the pack are used for every orientation without its own.
    /// time defaults to the pack's frame_time (100 ms); loop defaults to true.
    /// The file may also be packed with game.xml.XmlContentReader: the manager loading it parses
    /// the Xmlnode tree with Parse (see DescriptorLoader).
    /// </summary>
    public class TexturePackContentReader : ContentTypeReader<TexturePack[]>
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TexturePackContentReader));

        public const string TEXTURE_PACKS = "texturepacks";
        public const string TEXTURE_PACK = "texturepack";
        public const string ORIENTATION = "orientation";
        public const string FRAME = "frame";

        protected override TexturePack[] Read(ContentReader input, TexturePack[] existingInstance)
        {
            return Parse(XmlnodeReader.Read(input)).ToArray();
        }

        public static List<TexturePack> Parse(Xmlnode root)
        {
            var packs = new List<TexturePack>();
            if (root.Name == TEXTURE_PACK)
            {
                packs.Add(ParsePack(root));
            }
            else if (root.Name == TEXTURE_PACKS)
            {
                foreach (var node in root.Children)
                {
                    if (node.Name == TEXTURE_PACK)
                    {
                        packs.Add(ParsePack(node));
                    }
                }
            }
            else
            {
                throw new InvalidDataException(string.Format("Texture pack descriptor starts with <{0}>", root.Name));
            }

            return packs;
        }

        private static TexturePack ParsePack(Xmlnode node)
        {
            var id = node.GetAttribute("id", null);
            if (string.IsNullOrEmpty(id))
            {
                throw new InvalidDataException("Texture pack without id: " + node);
            }

            var pack = new TexturePack(id)
            {
                Loop = node.GetBoolAttribute("loop", true)
            };
            var frameTime = node.GetIntAttribute("frame_time", TexturePack.DefaultFrameTime);

            foreach (var child in node.Children)
            {
                if (child.Name == FRAME)
                {
                    AddFrame(pack, pack.Frames, child, frameTime);
                }
                else if (child.Name == ORIENTATION)
                {
                    var orientation = OrientationType.FromName(child.GetAttribute("name", null));
                    if (orientation == null)
                    {
                        Logger.Warn("Texture pack {0}: unknown orientation {1}", id, child);
                        continue;
                    }

                    var mirror = OrientationType.FromName(child.GetAttribute("mirror", null));
                    if (mirror != null)
                    {
                        pack.SetFrames(orientation, pack.GetFrames(mirror).Mirror());
                        continue;
                    }

                    var frames = new TexturePackFrames();
                    foreach (var frameNode in child.Children)
                    {
                        if (frameNode.Name == FRAME)
                        {
                            AddFrame(pack, frames, frameNode, frameTime);
                        }
                    }

                    pack.SetFrames(orientation, frames);
                }
            }

            return pack;
        }

        private static void AddFrame(TexturePack pack, TexturePackFrames frames, Xmlnode node, int frameTime)
        {
            var textureName = node.GetAttribute("texture", null);
            var texture = TextureManager.Instance.GetTexture(textureName);
            if (texture == null)
            {
                Logger.Warn("Texture pack {0}: frame texture {1} not found", pack.Id, textureName);
                return;
            }

            frames.Add(texture, node.GetIntAttribute("time", frameTime));
        }
    }
}
