/*
 * Loads animated texture packs once at startup and hands them out by id to the rest of the game.
 * LoadContent reads an index of descriptor names. It loads each descriptor through
 * DescriptorLoader, with TexturePackContentReader doing the parsing, and stores every resulting
 * pack through AddTexturePack, where GetTexturePack later finds it. Content loading is serialized
 * on TextureManager.ContentLock, while the pack dictionary has its own _lock, so a lookup never
 * waits on a descriptor being read.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.xml;
using game.xml.node;
using Microsoft.Xna.Framework.Content;

namespace game.texture
{
    /// <summary>
    /// Singleton holding the texture packs (animations) by id. LoadContent reads the index
    /// Content/data/texturepacks, &lt;texturepacks&gt;&lt;file name="hero"/&gt;...&lt;/texturepacks&gt;,
    /// then each descriptor Content/data/texturepack/&lt;name&gt; (see TexturePackContentReader).
    /// It runs after TextureManager.LoadContent, since frames name atlas regions.
    /// </summary>
    public class TexturePackManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TexturePackManager));

        public static readonly string IndexPath = "{0}/data/texturepacks";
        public static readonly string DescriptorPath = "{0}/data/texturepack/{1}";

        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safety mode builds the single instance on the
        /// first read of Instance, even when several threads reach it at once.
        /// </summary>
        private static readonly Lazy<TexturePackManager> Lazy = new Lazy<TexturePackManager>(() => new TexturePackManager());

        public static TexturePackManager Instance => Lazy.Value;

        private readonly object _lock = new object();
        /// <summary>
        /// Keyed by pack id with the default case-sensitive comparer; every read and write goes
        /// through _lock.
        /// </summary>
        private readonly Dictionary<string, TexturePack> _packs = new Dictionary<string, TexturePack>();

        private TexturePackManager()
        {
        }

        /// <summary>
        /// A missing index means the game has no texture pack; a broken descriptor is logged and
        /// skipped.
        /// </summary>
        public void LoadContent(ContentManager contentManager)
        {
            Logger.Info("Loading texture packs");
            var indexPath = string.Format(IndexPath, SettingsGlobal.ContentDirectory);
            Xmlnode index;
            try
            {
                // The content manager is also used by TextureManager's loading, so loads are
                // serialized on that shared lock rather than on this class's _lock.
                lock (TextureManager.ContentLock)
                {
                    index = contentManager.Load<Xmlnode>(indexPath);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "No texture pack index {0}", indexPath);
                return;
            }

            foreach (var node in index.Children)
            {
                var name = node.GetAttribute("name", null);
                // Index entries with no name, or an empty one, are skipped without a log line.
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                var path = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory, name);
                try
                {
                    TexturePack[] packs;
                    lock (TextureManager.ContentLock)
                    {
                        // One descriptor can yield several packs. ToArray forces the parsed
                        // sequence to be enumerated inside the callback instead of after it
                        // returns.
                        packs = DescriptorLoader.Load(contentManager, path, descriptor => TexturePackContentReader.Parse(descriptor).ToArray());
                    }

                    foreach (var pack in packs)
                    {
                        AddTexturePack(pack);
                    }
                }
                catch (Exception e)
                {
                    // The catch is per descriptor, so one failing file is logged and the remaining
                    // index entries are still loaded.
                    Logger.Error(e, "Error while reading texture pack descriptor {0}", path);
                }
            }

            Logger.Info("Loading texture packs - done, {0} packs", _packs.Count);
        }

        public void AddTexturePack(TexturePack pack)
        {
            lock (_lock)
            {
                // Indexer assignment, not Add: a later pack with the same id replaces the earlier
                // one, so the last descriptor in index order wins.
                _packs[pack.Id] = pack;
            }
        }

        /// <summary>
        /// The pack with this id, or null when there is none.
        /// </summary>
        public TexturePack GetTexturePack(string id)
        {
            // Checked first because Dictionary.TryGetValue throws on a null key.
            if (id == null)
            {
                return null;
            }

            lock (_lock)
            {
                _packs.TryGetValue(id, out var pack);
                return pack;
            }
        }
    }
}
