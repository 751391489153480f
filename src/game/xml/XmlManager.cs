/*
 * Loads Xmlnode trees by content path through the game's ContentManager and can keep up to 30 of
 * them in a Cache keyed by path. The constructor publishes itself as the static Instance that
 * XmlParser's path overload uses.
 */
using Microsoft.Xna.Framework.Content;

namespace game.xml;

public class XmlManager
{
    private static readonly game.logger.Logger Logger = game.logger.LogManager.GetLogger(typeof(XmlManager));

    public static bool USE_CACHE = true;

    public static XmlManager Instance { get; private set; }

    private const int CacheSize = 30;
    private game.util.Cache<Xmlnode> _cache;
    private readonly ContentManager _contentManager;

    public XmlManager(game.common.CommonGame game)
    {
        Instance = this;
        this._contentManager = game.Content;
        this._cache = new game.util.Cache<Xmlnode>("xml", CacheSize);
    }


    public Xmlnode GetXml(string path)
    {
        Logger.Info("getting xml : {0}", path);

        Xmlnode node;

        if (USE_CACHE)
        {
            if (!this._cache.Get(path, out node))
            {
                Logger.Info(" - putting xml in cache");

                // Unloads the asset right after loading it, so the ContentManager does not keep it
                // between calls; the cache keeps the node instead.
                node = this._contentManager.Load<Xmlnode>(path);
                this._contentManager.UnloadAsset(path);

                this._cache.Add(path, node);
                // Once a 31st distinct path has been added, this evicts the least recently used
                // one.
                this._cache.FlushEntries(CacheSize);
            }
            else
            {
                Logger.Info(" - loading xml from cache");
            }
        }
        else
        {
            node = this._contentManager.Load<Xmlnode>(path);
            this._contentManager.UnloadAsset(path);
        }

        return node;
    }
}
