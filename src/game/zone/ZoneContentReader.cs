using game.xml;
using Microsoft.Xna.Framework.Content;

namespace game.zone
{
    /// <summary>
    /// Reads the zone descriptor (Content/data/zones.xnb). The payload is the same Xmlnode tree
    /// as game.xml.XmlContentReader's, laid out as:
    /// <code>
    /// &lt;zones&gt;
    ///   &lt;set name="door_closed"&gt;
    ///     &lt;zone type="COLLIDE" shape="SQUARE" x="0" y="0" width="16" height="8"/&gt;
    ///   &lt;/set&gt;
    /// &lt;/zones&gt;
    /// </code>
    /// type is a ZoneType (default COLLIDE), shape a ZoneShape (default SQUARE), x/y the offset in
    /// pixels of the zone's bottom-left corner from the actor's position (y up), width/height its
    /// size (default one tile). The plainest descriptor is &lt;zones/&gt;.
    /// </summary>
    public class ZoneContentReader : ContentTypeReader<ZoneDescriptor>
    {
        protected override ZoneDescriptor Read(ContentReader input, ZoneDescriptor existingInstance)
        {
            Xmlnode root = ReadNode(input);
            return ZoneDescriptor.FromXml(root);
        }

        // Same layout as XmlContentReader: name, attribute count, key/value pairs, child count,
        // children.
        private static Xmlnode ReadNode(ContentReader input)
        {
            var node = new Xmlnode();
            node.Name = input.ReadString();
            int numOfAttributes = input.ReadInt32();
            for (int i = 0; i < numOfAttributes; i++)
            {
                string key = input.ReadString();
                node.Attributes[key] = input.ReadString();
            }
            int numOfChildren = input.ReadInt32();
            for (int i = 0; i < numOfChildren; i++)
            {
                Xmlnode child = ReadNode(input);
                child.Parent = node;
                node.Children.Add(child);
            }
            return node;
        }
    }
}
