using System.Xml.Linq;

namespace ContentTool;

/// <summary>
/// Writes an XML document as the Xmlnode payload of game.xml.XmlContentReader: depth first, each node as
/// name, int32 attribute count, (key, value) strings, int32 child element count, children.
/// The root element is the root node; text, comments and namespace declarations are dropped.
/// </summary>
static class XmlPacker
{
    // The game registers its readers under typeof(X).FullName, and MonoGame looks the stored string up as is.
    public const string ReaderName = "game.xml.XmlContentReader";

    public static void Write(BinaryWriter w, string xmlPath) => WriteNode(w, XDocument.Load(xmlPath).Root!);

    static void WriteNode(BinaryWriter w, XElement e)
    {
        w.Write(e.Name.LocalName);
        var attributes = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        w.Write(attributes.Count);
        foreach (var a in attributes)
        {
            w.Write(a.Name.LocalName);
            w.Write(a.Value);
        }
        var children = e.Elements().ToList();
        w.Write(children.Count);
        foreach (var child in children) WriteNode(w, child);
    }
}
