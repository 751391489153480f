using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace game.xml.node
{
    /// <summary>
    /// Loads a descriptor packed either with its own reader (which builds the object from the
    /// Xmlnode payload) or with game.xml.XmlContentReader (which gives the Xmlnode tree, parsed here
    /// with the same code), so the content step may name either reader.
    /// </summary>
    public static class DescriptorLoader
    {
        public static T Load<T>(ContentManager contentManager, string assetName, Func<Xmlnode, T> parse) where T : class
        {
            var asset = contentManager.Load<object>(assetName);
            if (asset is T result)
            {
                return result;
            }

            if (asset is Xmlnode node)
            {
                return parse(node);
            }

            throw new InvalidDataException(string.Format("{0} holds a {1}, not a {2} descriptor", assetName, asset?.GetType().Name ?? "null", typeof(T).Name));
        }
    }
}
