/*
 * Reads the ninepatch descriptor XML under the content directory and keeps one NinepatchData per
 * id in a map owned by the singleton. ParseNinepatches visits nodes in document order. A ninepatch
 * node opens a new entry and looks up its texture at once; the insets and sourceInsets nodes after
 * it fill that most recent entry. LoadAllNinepatches must follow parsing to cut each entry into
 * its nine pieces, and only then should GetNinepatchData be used.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.texture;
using game.xml;
using game.xml.node;

namespace game.ninepatch
{
    public class NinepatchManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(NinepatchManager));

        /// <summary>
        /// The {0} placeholder is filled with SettingsGlobal.ContentDirectory in ParseNinepatches.
        /// </summary>
        public static readonly string DescriptorPath = "{0}/data/ninepatch";

        private readonly string NINEPATCH = "ninepatch";
        private readonly string TEXTURE = "texture";
        private readonly string ID = "id";
        private readonly string INSETS = "insets";
        private readonly string SOURCE_INSETS = "sourceInsets";
        private readonly string TOP = "top";
        private readonly string BOTTOM = "bottom";
        private readonly string LEFT = "left";
        private readonly string RIGHT = "right";

        private static readonly Lazy<NinepatchManager> Lazy = new Lazy<NinepatchManager>(() => new NinepatchManager());

        /// <summary>
        /// Keyed by the descriptor's id attribute; a later ninepatch node with the same id replaces
        /// the earlier entry.
        /// </summary>
        private Dictionary<string, NinepatchData> _ninepatchMap;

        public static NinepatchManager Instance => Lazy.Value;

        private NinepatchManager()
        {
            _ninepatchMap = new Dictionary<string, NinepatchData>();
        }

        public void ParseNinepatches()
        {
            Logger.Info("Parsing ninepatches descriptor");

            try
            {
                var path = string.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
                Logger.Info(" - descriptor path : {0}", path);
                // Captured by the callback so that insets nodes write into the entry opened by the
                // last ninepatch node before them.
                NinepatchData currentData = null;
                Action<Xmlnode> fullParser = node =>
                {
                    if (node.Name == NINEPATCH)
                    {
                        // A failure while opening an entry, such as in the texture lookup, is
                        // logged and parsing goes on with the next node.
                        try
                        {
                            var texture = node.GetAttribute(TEXTURE, null);
                            var id = node.GetAttribute(ID, null);
                            Logger.Debug("- ninepatch [{0}] starting", id);

                            currentData = new NinepatchData(id, TextureManager.Instance.GetTexture(texture));

                            _ninepatchMap[id] = currentData;
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "Error while parsing ninepatch descriptor on node {0} [{1}]",
                                node.Name, node.Value);
                        }
                    }
                    else if (node.Name == INSETS)
                    {
                        // Each inset attribute missing from the node defaults to 0, and the same
                        // holds for sourceInsets below.
                        currentData.InsetBottom =
                            node.GetIntAttribute(BOTTOM, 0);
                        currentData.InsetLeft =
                            node.GetIntAttribute(LEFT, 0);
                        currentData.InsetRight =
                            node.GetIntAttribute(RIGHT, 0);
                        currentData.InsetTop =
                            node.GetIntAttribute(TOP, 0);
                    }
                    else if (node.Name == SOURCE_INSETS)
                    {
                        currentData.SourceInsetBottom =
                            node.GetIntAttribute(BOTTOM, 0);
                        currentData.SourceInsetLeft =
                            node.GetIntAttribute(LEFT, 0);
                        currentData.SourceInsetRight =
                            node.GetIntAttribute(RIGHT, 0);
                        currentData.SourceInsetTop =
                            node.GetIntAttribute(TOP, 0);
                    }
                };
                // Errors the parser reports through the last callback are logged; anything thrown
                // out of Parse is caught below and logged rather than rethrown.
                XmlParser.Parse(path, fullParser, null, (s, exception) => Logger.Error(exception, s));

                Logger.Info("Parsing ninepatches descriptor - done");
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while parsing ninepatches descriptor");
            }
        }

        /// <summary>
        /// Runs ComputeTextures on every parsed entry; running it again rebuilds the pieces from
        /// the current source insets.
        /// </summary>
        public void LoadAllNinepatches()
        {
            foreach (var data in _ninepatchMap.Values)
            {
                data.ComputeTextures();
            }
        }

        public NinepatchData GetNinepatchData(string name)
        {
            // The dictionary indexer throws KeyNotFoundException for an id that was never parsed.
            return _ninepatchMap[name];
        }
    }
}
