using System;
using System.Collections.Generic;
using System.IO;
using game.common;
using game.logger;
using game.xml;
using game.xml.node;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace game.texture
{
    /// <summary>
    /// Singleton that knows every atlas and every named texture region. LoadContent reads the atlas
    /// index and the descriptors (regions only); the images are loaded afterwards, one atlas at a
    /// time, by LoadTexture. Every member may be called from the loader's worker threads.
    /// <para>
    /// Content: the index Content/data/atlases lists the atlases to read,
    /// &lt;atlases&gt;&lt;atlas name="ui"/&gt;...&lt;/atlases&gt;; each one has its descriptor
    /// Content/data/atlas/&lt;name&gt; (see TextureAtlasContentReader) and its image
    /// Content/atlas/&lt;name&gt;.
    /// </para>
    /// </summary>
    public class TextureManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TextureManager));

        public static readonly string IndexPath = "{0}/data/atlases";
        public static readonly string DescriptorPath = "{0}/data/atlas/{1}";
        public static readonly string AtlasTexturePath = "{0}/atlas/{1}";

        private const string ATLAS = "atlas";
        private const string NAME = "name";

        private static readonly Lazy<TextureManager> Lazy = new Lazy<TextureManager>(() => new TextureManager());

        public static TextureManager Instance => Lazy.Value;

        /// <summary>
        /// Taken around every content load made here, since the content manager is not thread-safe
        /// and the loader runs several loads at once. Only loads take it, never the game thread
        /// while it waits on a worker, so a texture creation that waits for the game thread cannot
        /// dead-lock on it.
        /// </summary>
        public static readonly object ContentLock = new object();

        private readonly object _lock = new object();
        private readonly List<TextureAtlas> _atlases = new List<TextureAtlas>();
        private readonly Dictionary<string, TextureAtlas> _atlasesByName = new Dictionary<string, TextureAtlas>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly HashSet<string> _missingLogged = new HashSet<string>();

        private TextureManager()
        {
        }

        public ContentManager ContentManager { get; set; }

        /// <summary>
        /// Reads the atlas index and every atlas descriptor it names. A missing index or a broken
        /// descriptor is logged and skipped, so the loading screen goes on.
        /// </summary>
        public void LoadContent()
        {
            Logger.Info("Loading texture atlas descriptors");
            var indexPath = string.Format(IndexPath, SettingsGlobal.ContentDirectory);
            Xmlnode index;
            try
            {
                lock (ContentLock)
                {
                    index = ContentManager.Load<Xmlnode>(indexPath);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while reading the atlas index {0}", indexPath);
                return;
            }

            foreach (var node in index.Children)
            {
                if (node.Name != ATLAS)
                {
                    continue;
                }

                var name = node.GetAttribute(NAME, null);
                if (string.IsNullOrEmpty(name))
                {
                    Logger.Warn("Atlas without name in the atlas index: {0}", node);
                    continue;
                }

                var descriptorPath = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory, name);
                try
                {
                    TextureAtlas atlas;
                    lock (ContentLock)
                    {
                        atlas = DescriptorLoader.Load(ContentManager, descriptorPath, descriptor => TextureAtlasContentReader.Parse(descriptor, name));
                    }

                    AddTextureAtlas(atlas);
                    Logger.Info(" - atlas {0}", atlas);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while reading the atlas descriptor {0}", descriptorPath);
                }
            }

            Logger.Info("Loading texture atlas descriptors - done, {0} atlases, {1} textures", _atlases.Count, _textures.Count);
        }

        /// <summary>
        /// Registers an atlas and its regions; a region name already known is replaced.
        /// </summary>
        public void AddTextureAtlas(TextureAtlas atlas)
        {
            lock (_lock)
            {
                if (_atlasesByName.TryGetValue(atlas.Name, out var previous))
                {
                    Logger.Warn("Atlas {0} is declared twice, the last one is kept", atlas.Name);
                    _atlases.Remove(previous);
                }

                _atlases.Add(atlas);
                _atlasesByName[atlas.Name] = atlas;
                foreach (var texture in atlas.Textures)
                {
                    if (_textures.TryGetValue(texture.Name, out var existing) && existing.TextureAtlas != atlas)
                    {
                        Logger.Warn("Texture {0} of atlas {1} replaces the one of atlas {2}", texture.Name, atlas.Name, existing.TextureAtlas.Name);
                    }

                    _textures[texture.Name] = texture;
                }
            }
        }

        public IEnumerable<TextureAtlas> TextureAtlases
        {
            get
            {
                lock (_lock)
                {
                    return _atlases.ToArray();
                }
            }
        }

        /// <summary>
        /// Loads the image of an atlas (Content/atlas/&lt;name&gt;) and sets it on the atlas; an atlas
        /// already loaded is returned as it is. An atlas whose descriptor gave no size takes the
        /// image's.
        /// </summary>
        public Texture2D LoadTexture(TextureAtlas atlas)
        {
            if (atlas.Texture != null)
            {
                return atlas.Texture;
            }

            var texture2D = LoadTexture2D(string.Format(AtlasTexturePath, SettingsGlobal.ContentDirectory, atlas.Name));
            if (texture2D != null)
            {
                if (atlas.Width <= 0 || atlas.Height <= 0)
                {
                    atlas.SetSize(texture2D.Width, texture2D.Height);
                }
                else if (atlas.Width != texture2D.Width || atlas.Height != texture2D.Height)
                {
                    Logger.Warn("Atlas {0} is declared {1}x{2} but its image is {3}x{4}", atlas.Name, atlas.Width, atlas.Height, texture2D.Width, texture2D.Height);
                }

                atlas.Texture = texture2D;
            }

            return texture2D;
        }

        /// <summary>
        /// Loads an image by its path relative to the content folder, e.g. "fonts/_name".
        /// Returns null when it cannot be loaded.
        /// </summary>
        public Texture2D LoadTexture(string path)
        {
            return LoadTexture2D(string.Format("{0}/{1}", SettingsGlobal.ContentDirectory, path.Replace(Path.DirectorySeparatorChar, '/')));
        }

        private Texture2D LoadTexture2D(string assetName)
        {
            Logger.Info("Loading texture {0}", assetName);
            try
            {
                lock (ContentLock)
                {
                    return ContentManager.Load<Texture2D>(assetName);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading texture {0}", assetName);
                return null;
            }
        }

        /// <summary>
        /// Returns the region with this name, or null (logged once) when no atlas declares it.
        /// </summary>
        public Texture GetTexture(string name)
        {
            if (name == null)
            {
                return null;
            }

            lock (_lock)
            {
                if (_textures.TryGetValue(name, out var texture))
                {
                    return texture;
                }

                if (_missingLogged.Add(name))
                {
                    Logger.Warn("Texture {0} not found", name);
                }
            }

            return null;
        }

        public IEnumerable<Texture> GetTextures()
        {
            lock (_lock)
            {
                return new List<Texture>(_textures.Values);
            }
        }
    }
}
