/*
 * Rebuilds an Xmlnode tree from a content stream laid out as a name string, an attribute count,
 * key/value string pairs, a child count, and then each child in the same layout, read recursively
 * depth first.
 */
using Microsoft.Xna.Framework.Content;

namespace game.xml;

public class XmlContentReader : ContentTypeReader<Xmlnode>
{
    private static readonly game.logger.Logger Logger = game.logger.LogManager.GetLogger(typeof(XmlContentReader));

    /// <summary>
    /// Ignores the existing instance and always builds a new tree.
    /// </summary>
    protected override Xmlnode Read(ContentReader input, Xmlnode existingInstance)
    {
        Logger.Info("Loading xml");
        return this.Read(input);
    }

    private Xmlnode Read(ContentReader input)
    {
        var node = new Xmlnode();

        node.Name = input.ReadString();

        int numOfAttributes = input.ReadInt32();

        for (int i = 0; i < numOfAttributes; i++)
        {
            string key = input.ReadString();
            string value = input.ReadString();

            node.Attributes[key] = value;
        }

        int numOfChildren = input.ReadInt32();
        for (int i = 0; i < numOfChildren; i++)
        {
            node.Children.Add(this.Read(input));
        }

        return node;
    }
}
