using System.IO;

namespace game.xml.node
{
    /// <summary>
    /// Reads an Xmlnode tree in the content layout that XmlContentReader reads: name, attribute
    /// count, key/value pairs, child count, then each child the same way, depth first. The custom
    /// content readers (atlas, font, texture pack) read their payload with it, so every descriptor
    /// is authored as plain XML and packed by the same content tool. Unlike XmlContentReader, the
    /// children get their Parent set.
    /// </summary>
    public static class XmlnodeReader
    {
        public static Xmlnode Read(BinaryReader input)
        {
            return Read(input, null);
        }

        private static Xmlnode Read(BinaryReader input, Xmlnode parent)
        {
            var node = new Xmlnode();
            node.Parent = parent;
            node.Name = input.ReadString();

            int attributeCount = input.ReadInt32();
            for (int i = 0; i < attributeCount; i++)
            {
                string key = input.ReadString();
                string value = input.ReadString();
                node.Attributes[key] = value;
            }

            int childCount = input.ReadInt32();
            for (int i = 0; i < childCount; i++)
            {
                node.Children.Add(Read(input, node));
            }

            return node;
        }
    }
}
