using System;
using System.Collections.Generic;
using game.actor;
using game.common;
using game.logger;
using game.texture;
using game.xml;
using Microsoft.Xna.Framework.Content;

namespace game.zone
{
    /// <summary>
    /// Keeps the zone definitions loaded at boot and builds actors' zones from them.
    /// </summary>
    public class ZoneManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ZoneManager));

        public static readonly string DescriptorPath = "{0}/data/zones";

        private static readonly Lazy<ZoneManager> Lazy = new Lazy<ZoneManager>(() => new ZoneManager());

        public static ZoneManager Instance => Lazy.Value;

        private ZoneDescriptor _descriptor = new ZoneDescriptor();

        /// <summary>
        /// Loads the zone descriptor, packed for ZoneContentReader; a descriptor packed as plain
        /// XML (XmlContentReader) is read too.
        /// </summary>
        public void LoadContent(ContentManager contentManager)
        {
            string path = String.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info("Loading zones descriptor : {0}", path);
            ZoneDescriptor descriptor;
            // The content manager is shared with the other loader threads.
            lock (TextureManager.ContentLock)
            {
                try
                {
                    descriptor = contentManager.Load<ZoneDescriptor>(path);
                }
                catch (Exception e) when (e is InvalidCastException || e is ContentLoadException)
                {
                    contentManager.UnloadAsset(path);
                    descriptor = ZoneDescriptor.FromXml(contentManager.Load<Xmlnode>(path));
                }
                contentManager.UnloadAsset(path);
            }
            _descriptor = descriptor;
            Logger.Info(" - {0} zone sets", _descriptor.Definitions.Count);
        }

        public bool HasZones(string name)
        {
            return name != null && _descriptor.Definitions.ContainsKey(name);
        }

        /// <summary>
        /// New zones for an actor from the set with this name, or null when there is none.
        /// </summary>
        public Zones CreateZones(string name, Actor parentActor)
        {
            if (name == null || !_descriptor.Definitions.TryGetValue(name, out List<Zone> definitions))
            {
                return null;
            }
            var zones = new Zones(parentActor);
            foreach (Zone zone in definitions)
            {
                zones.Add(new Zone(zone));
            }
            return zones;
        }
    }
}
