/*
 * Walks an Xmlnode tree depth first, calling onEnter before a node's children and onExit after
 * them. The path overload fetches the tree from XmlManager.Instance.
 */
using System;

namespace game.xml;

public abstract class XmlParser
{
    private static readonly game.logger.Logger Logger = game.logger.LogManager.GetLogger(typeof(XmlParser));

    public static bool Parse(string descriptorPath, Action<Xmlnode> onEnter = null, Action<Xmlnode> onExit = null,
        Action<string, Exception> onError = null)
    {
        return Parse(XmlManager.Instance.GetXml(descriptorPath), onEnter, onExit, onError);
    }

    /// <summary>
    /// Each recursive call has its own catch, so an exception inside a child goes to onError while
    /// the parent still visits its remaining children and calls its onExit. The result is always
    /// true.
    /// </summary>
    public static bool Parse(Xmlnode node, Action<Xmlnode> onEnter = null, Action<Xmlnode> onExit = null, Action<string, Exception> onError = null)
    {
        try
        {
            if (game.logger.LogManager.IsTrace)
            {
                Logger.Trace("Entering node : {0}", node);
            }

            onEnter?.Invoke(node);

            foreach (var childrenNode in node.Children)
            {
                Parse(childrenNode, onEnter, onExit, onError);
            }

            onExit?.Invoke(node);
        }
        catch (Exception e)
        {
            onError?.Invoke("Xml Parser : Error while parsing", e);
        }

        return true;
    }
}
