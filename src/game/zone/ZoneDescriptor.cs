using System;
using System.Collections.Generic;
using game.logger;
using game.xml;

namespace game.zone
{
    /// <summary>
    /// The zone definitions of the game: for each name (a texture, or an actor kind), the zones
    /// of an actor using it, relative to the actor's position.
    /// </summary>
    public class ZoneDescriptor
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ZoneDescriptor));

        public Dictionary<string, List<Zone>> Definitions { get; } = new Dictionary<string, List<Zone>>();

        /// <summary>
        /// Builds the definitions from the descriptor's XML (see ZoneContentReader). A bad zone is
        /// logged and skipped.
        /// </summary>
        public static ZoneDescriptor FromXml(Xmlnode root)
        {
            var descriptor = new ZoneDescriptor();
            foreach (Xmlnode setNode in root.Children)
            {
                if (setNode.Name != "set")
                {
                    continue;
                }
                string name = setNode.GetAttribute("name");
                if (name == null)
                {
                    Logger.Warn("Zone set without a name skipped");
                    continue;
                }
                var zones = new List<Zone>();
                foreach (Xmlnode zoneNode in setNode.Children)
                {
                    if (zoneNode.Name != "zone")
                    {
                        continue;
                    }
                    try
                    {
                        zones.Add(ParseZone(zoneNode));
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while parsing zone of set " + name);
                    }
                }
                descriptor.Definitions[name] = zones;
            }
            return descriptor;
        }

        /// <summary>
        /// &lt;zone type="COLLIDE" shape="SQUARE" x="0" y="0" width="16" height="8"/&gt;, x and y
        /// being the offset of the bottom-left corner from the owner's position.
        /// </summary>
        public static Zone ParseZone(Xmlnode zoneNode)
        {
            var type = Enum.Parse<ZoneType>(zoneNode.GetAttribute("type", "COLLIDE"), true);
            var shape = Enum.Parse<ZoneShape>(zoneNode.GetAttribute("shape", "SQUARE"), true);
            return new Zone(type, shape,
                zoneNode.GetIntAttribute("x"), zoneNode.GetIntAttribute("y"),
                zoneNode.GetIntAttribute("width", constants.Constants.TILE_SIZE),
                zoneNode.GetIntAttribute("height", constants.Constants.TILE_SIZE));
        }
    }
}
