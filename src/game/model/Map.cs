using System.Collections.Generic;
using game.constants;
using game.interaction;
using game.interaction.action;
using game.interaction.evnt.map;
using game.interactive;
using game.light;
using game.tile;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.model
{
    /// <summary>
    /// A loaded level: its size in tiles, its layers and interactive objects, its static zones
    /// (walls), lights, map events (ON_BEFORE_START, ON_START...) and macros. Built fresh at each
    /// load, so scripts and custom maps may edit it.
    /// </summary>
    public class Map
    {
        public Map(string name, int width, int height)
        {
            Name = name;
            Width = width;
            Height = height;
        }

        public string Name { get; }

        /// <summary>
        /// Size in tiles.
        /// </summary>
        public int Width { get; }
        public int Height { get; }

        public int PixelWidth => Width * Constants.TILE_SIZE;
        public int PixelHeight => Height * Constants.TILE_SIZE;

        public Color BackgroundColor { get; set; } = Color.Black;

        public bool GlobalLightOn { get; set; }

        public Color GlobalLightColor { get; set; } = Color.White;

        public InteractionContainer MapEvents { get; } = new InteractionContainer("Map Events");

        public InteractionContainer Macros { get; } = new InteractionContainer("Map Macros");

        public List<Zones> Zones { get; } = new List<Zones>();

        public List<TileLayer> TileLayers { get; } = new List<TileLayer>();

        public List<InteractiveObject> InteractiveObjects { get; } = new List<InteractiveObject>();

        public List<Light> Lights { get; } = new List<Light>();

        /// <summary>
        /// The grid actors go in when nothing else is said (the hero's): "actor" of the layer
        /// "default" when it exists.
        /// </summary>
        public TileGrid DefaultActorGrid { get; set; }

        /// <summary>
        /// The first map event of this type, or null.
        /// </summary>
        public MapEvent GetEventForType(MapEventType eventType)
        {
            return GetEventForType(MapEvents, eventType);
        }

        /// <summary>
        /// The first map event of this type among the container's children, or null.
        /// </summary>
        public static MapEvent GetEventForType(InteractionContainer container, MapEventType eventType)
        {
            if (container == null)
            {
                return null;
            }
            foreach (Interaction interaction in container.Interactions)
            {
                if (interaction is MapEvent mapEvent && mapEvent.EventType == eventType)
                {
                    return mapEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Every map event of this type.
        /// </summary>
        public List<MapEvent> GetEventsForType(MapEventType eventType)
        {
            var events = new List<MapEvent>();
            foreach (Interaction interaction in MapEvents.Interactions)
            {
                if (interaction is MapEvent mapEvent && mapEvent.EventType == eventType)
                {
                    events.Add(mapEvent);
                }
            }
            return events;
        }

        /// <summary>
        /// Appends an action to the event of this type, creating the event when missing.
        /// </summary>
        public void AddInteractionToEvent(MapEventType eventType, InteractionAction action)
        {
            MapEvent mapEvent = GetEventForType(eventType);
            if (mapEvent == null)
            {
                mapEvent = new MapEvent(eventType);
                MapEvents.AddInteraction(mapEvent);
            }
            mapEvent.AddInteraction(action);
        }

        /// <summary>
        /// The interaction group with this id among the map's events, macros and objects.
        /// </summary>
        public InteractionGroup FindGroup(string id)
        {
            if (id == null)
            {
                return null;
            }
            System.Predicate<Interaction> isGroup = interaction => interaction is InteractionGroup group && group.Id == id;
            var found = MapEvents.FindFirstChildrenInteraction(isGroup) ?? Macros.FindFirstChildrenInteraction(isGroup);
            if (found == null)
            {
                foreach (InteractiveObject interactiveObject in InteractiveObjects)
                {
                    found = interactiveObject.FindFirstChildrenInteraction(isGroup);
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            return found as InteractionGroup;
        }

        public TileLayer GetTileLayer(string name)
        {
            return TileLayers.Find(layer => layer.Name == name);
        }

        public override string ToString()
        {
            return $"Map {Name} {Width}x{Height}";
        }
    }
}
