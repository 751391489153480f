/*
 * Turns a parsed level XML tree into a Map: tile layers and their grids, tile and actor sprites,
 * collision walls, lights, map events and macros. Read makes two passes over the root's children.
 * The first collects every tileset into _tiles, so a layer anywhere in the file can resolve its
 * tile ids. The second sends each other node to its reader. The readers share the instance fields
 * _map, _tiles and _depth, so one instance reads one map at a time. Every file y is turned over
 * against the map's pixel height into the game's y-up space.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using game.actor;
using game.am;
using game.constants;
using game.interaction;
using game.interaction.evnt.map;
using game.interaction.evnt.tile;
using game.interactive;
using game.layer;
using game.light;
using game.logger;
using game.model;
using game.script;
using game.sprite;
using game.texture;
using game.tile;
using game.xml;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.tmx
{
    /// <summary>
    /// Builds a Map from a level file (Content/data/level/&lt;name&gt;), a Tiled-like XML map.
    /// Positions in the file are pixels from the top-left corner of the map, as Tiled shows them;
    /// the game's world is y up, so they are turned over here. Tile data is a "data" attribute
    /// (CSV of tile ids, top row first, 0 for no tile), since the packed XML keeps no text.
    /// <code>
    /// &lt;map width="20" height="12" tilewidth="16" tileheight="16" backgroundcolor="#000000"
    ///      light_on="false" light_color="#FFFFFF"&gt;
    ///   &lt;tileset firstgid="1"&gt;
    ///     &lt;tile id="0" texture="floor_01"/&gt;            (or pack="water" for an animated tile; solid="true": a wall)
    ///   &lt;/tileset&gt;
    ///   &lt;group name="default"&gt;                        (a tile layer; layers and object groups
    ///     &lt;layer name="floor" data="1,1,1,..."/&gt;          outside a group go to "default")
    ///     &lt;objectgroup name="actor"&gt;                 (a grid of actors, drawn lower in front)
    ///       &lt;object id="door" kind="actor" x="80" y="32" width="16" height="32" texture="door"
    ///               solid="1" zones="door"&gt;
    ///         &lt;event type="ON_ACTIVATE"&gt; &lt;action type="GENERAL_MAP_CHANGE" map="..." x="2" y="3"/&gt; &lt;/event&gt;
    ///         &lt;fx type="BLINK" fps="4" blinks="1-0" loop="-1" state="true"/&gt;
    ///       &lt;/object&gt;
    ///     &lt;/objectgroup&gt;
    ///   &lt;/group&gt;
    ///   &lt;zones&gt; &lt;zone x="0" y="0" width="320" height="16"/&gt; &lt;/zones&gt;     (walls)
    ///   &lt;lights&gt; &lt;light id="lamp" x="40" y="60" radius="48" color="#FFCC88"/&gt; &lt;/lights&gt;
    ///   &lt;events&gt; &lt;event type="ON_START"&gt; ... &lt;/event&gt; &lt;/events&gt;  (MapEventType; ON_JAVA_EVENT has a name)
    ///   &lt;macros&gt; &lt;macro id="..."&gt; ... &lt;/macro&gt; &lt;/macros&gt;
    /// &lt;/map&gt;
    /// </code>
    /// An object's x/y is its top-left corner (its height defaults to its texture's); tile_x and
    /// tile_y, when given instead, place its bottom-left corner on a tile of the game's y-up grid.
    /// solid is 0, 1 (true) or 2 (for object); kind is "actor", "being" or a registered kind;
    /// see ActorFactory for the other object attributes. Object events are TileEventType events.
    /// </summary>
    public class TmxMapReader
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TmxMapReader));

        public const string DEFAULT_LAYER = "default";
        /// <summary>
        /// Name of the object group that becomes Map.DefaultActorGrid; Read creates an empty one
        /// under this name when the file has none.
        /// </summary>
        public const string DEFAULT_ACTOR_GRID = "actor";

        /// <summary>
        /// Tile definitions keyed by global id, which is firstgid plus the tile's local id. For
        /// example, firstgid 1 and id 0 give gid 1, the value the layer CSV uses for that tile.
        /// </summary>
        private readonly Dictionary<int, Xmlnode> _tiles = new Dictionary<int, Xmlnode>();
        private Map _map;
        /// <summary>
        /// Running draw depth, raised by LayerDepth.GRID_STEP for each new grid, so grids get
        /// increasing depths in the order they are read.
        /// </summary>
        private float _depth;

        /// <summary>
        /// Reads the map. Each call builds new objects, so the XML may be a shared cached tree.
        /// </summary>
        public Map Read(string name, Xmlnode root)
        {
            // A different size is only logged; all pixel positions below still use
            // Constants.TILE_SIZE.
            int tileSize = root.GetIntAttribute("tilewidth", Constants.TILE_SIZE);
            if (tileSize != Constants.TILE_SIZE)
            {
                Logger.Warn("Map {0} has {1} pixel tiles, the game uses {2}", name, tileSize, Constants.TILE_SIZE);
            }
            // Width and height are in tiles and default to 1.
            _map = new Map(name, root.GetIntAttribute("width", 1), root.GetIntAttribute("height", 1))
            {
                BackgroundColor = root.GetColorAttribute("backgroundcolor", Color.Black),
                GlobalLightOn = root.GetBoolAttribute("light_on", false),
                GlobalLightColor = root.GetColorAttribute("light_color", Color.White)
            };
            // Reset on each call so depth counting starts over for every map.
            _depth = LayerDepth.TILES;

            // Tilesets are gathered before any layer is read, so a tileset placed after the layers
            // that use it still resolves.
            foreach (Xmlnode node in root.Children)
            {
                if (node.Name == "tileset")
                {
                    ReadTileset(node);
                }
            }

            foreach (Xmlnode node in root.Children)
            {
                // One failing node is logged and skipped, and the rest of the map still loads.
                try
                {
                    switch (node.Name)
                    {
                        case "group":
                            ReadGroup(node.GetAttribute("name", DEFAULT_LAYER), node);
                            break;
                        case "layer":
                        case "objectgroup":
                            // Layers and object groups outside any group all go into the "default"
                            // layer.
                            ReadGrid(GetOrCreateLayer(DEFAULT_LAYER), node);
                            break;
                        case "zones":
                            ReadZones(node);
                            break;
                        case "lights":
                            ReadLights(node);
                            break;
                        case "events":
                            InteractionParser.ParseChildren(node, _map.MapEvents, CreateMapEvent);
                            break;
                        case "macros":
                            InteractionParser.ParseChildren(node, _map.Macros);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while reading map " + name + " node " + node);
                }
            }

            // Guarantees the map a default actor grid. A file without an "actor" grid in the
            // default layer gets an empty z-ordered one, placed above every earlier grid because
            // _depth only grows.
            if (_map.DefaultActorGrid == null)
            {
                TileLayer layer = GetOrCreateLayer(DEFAULT_LAYER);
                TileGrid grid = layer.GetTileGrid(DEFAULT_ACTOR_GRID);
                if (grid == null)
                {
                    // The compound assignment raises _depth and passes the raised value as this
                    // grid's depth.
                    grid = new TileGrid(DEFAULT_ACTOR_GRID, _depth += LayerDepth.GRID_STEP) { ZOrdering = true };
                    layer.AddTileGrid(grid);
                }
                _map.DefaultActorGrid = grid;
            }
            return _map;
        }

        private static Interaction CreateMapEvent(Xmlnode node)
        {
            // Enum.TryParse without ignoreCase is case-sensitive, so "ON_START" matches and
            // "on_start" does not; unknown types return null after a warning.
            if (Enum.TryParse(node.GetAttribute("type", ""), out MapEventType type))
            {
                return new MapEvent(type);
            }
            Logger.Warn("Unknown map event {0}", node.GetAttribute("type"));
            return null;
        }

        private static Interaction CreateTileEvent(Xmlnode node)
        {
            // Same rule as CreateMapEvent, but against TileEventType for the events inside
            // objects.
            if (Enum.TryParse(node.GetAttribute("type", ""), out TileEventType type))
            {
                return new TileEvent(type);
            }
            Logger.Warn("Unknown object event {0}", node.GetAttribute("type"));
            return null;
        }

        private TileLayer GetOrCreateLayer(string name)
        {
            TileLayer layer = _map.GetTileLayer(name);
            if (layer == null)
            {
                layer = new TileLayer(name);
                _map.TileLayers.Add(layer);
            }
            return layer;
        }

        private void ReadTileset(Xmlnode node)
        {
            int firstGid = node.GetIntAttribute("firstgid", 1);
            foreach (Xmlnode tile in node.Children)
            {
                if (tile.Name == "tile")
                {
                    // A gid defined twice, for example by overlapping tilesets, keeps the last
                    // tile read.
                    _tiles[firstGid + tile.GetIntAttribute("id")] = tile;
                }
            }
        }

        private void ReadGroup(string name, Xmlnode node)
        {
            // A group whose name matches an existing layer adds its grids to that layer instead of
            // making a second one.
            TileLayer layer = GetOrCreateLayer(name);
            foreach (Xmlnode child in node.Children)
            {
                if (child.Name == "layer" || child.Name == "objectgroup")
                {
                    ReadGrid(layer, child);
                }
            }
        }

        private void ReadGrid(TileLayer layer, Xmlnode node)
        {
            // An unnamed grid takes its element name, so an unnamed objectgroup is called
            // "objectgroup" and never becomes the default actor grid.
            string name = node.GetAttribute("name", node.Name);
            var grid = new TileGrid(name, _depth += LayerDepth.GRID_STEP)
            {
                Visible = node.GetBoolAttribute("visible", true),
                ZOrdering = node.Name == "objectgroup"
            };
            layer.AddTileGrid(grid);

            if (node.Name == "layer")
            {
                ReadTiles(grid, node);
                return;
            }

            // Only the first "actor" object group inside the "default" layer counts; an "actor"
            // group in another layer stays an ordinary grid.
            if (_map.DefaultActorGrid == null && layer.Name == DEFAULT_LAYER && name == DEFAULT_ACTOR_GRID)
            {
                _map.DefaultActorGrid = grid;
            }
            foreach (Xmlnode child in node.Children)
            {
                if (child.Name == "object")
                {
                    // A failing object is logged and skipped without losing the rest of its group.
                    try
                    {
                        ReadObject(grid, child);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while reading object " + child);
                    }
                }
            }
        }

        private void ReadTiles(TileGrid grid, Xmlnode node)
        {
            // The "data" attribute is used first; otherwise a <data> child's csv or data attribute
            // is read.
            string data = node.GetAttribute("data") ?? FindDataChild(node);
            if (string.IsNullOrWhiteSpace(data))
            {
                return;
            }
            // Any mix of commas and whitespace separates ids, and empty entries are dropped, so
            // "1, 1,\n1" gives three ids.
            string[] ids = data.Split(new[] { ',', ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Ids run row by row, top row first; the row length defaults to the map width.
            int width = node.GetIntAttribute("width", _map.Width);
            for (int index = 0; index < ids.Length; index++)
            {
                // Non-numeric entries and gids of 0 or less draw nothing but still take their
                // cell, so the cells after them keep their positions.
                if (!int.TryParse(ids[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out int gid) || gid <= 0)
                {
                    continue;
                }
                if (!_tiles.TryGetValue(gid, out Xmlnode tile))
                {
                    Logger.Warn("Unknown tile id {0} in layer {1}", gid, grid.Name);
                    continue;
                }
                // With T as Constants.TILE_SIZE, index 45 in a 20 by 12 map is column 5 and row 2
                // from the top, giving x = 5T and y = (12 - 1 - 2)T = 9T, the bottom-left corner
                // in y-up space.
                int column = index % width;
                int row = index / width;
                int x = column * Constants.TILE_SIZE;
                int y = (_map.Height - 1 - row) * Constants.TILE_SIZE;
                Sprite sprite = CreateTileSprite(tile, x, y, grid.Depth);
                if (sprite != null)
                {
                    grid.SpriteList.Add(sprite);
                }
                // A solid tile adds its wall even when it has no sprite, for example when its
                // texture is not found.
                if (tile.GetBoolAttribute("solid", false))
                {
                    // Each solid tile gets its own one-tile wall; neighbouring solid tiles are not
                    // merged.
                    AddWall(x, y, Constants.TILE_SIZE, Constants.TILE_SIZE);
                }
            }
        }

        private static string FindDataChild(Xmlnode node)
        {
            foreach (Xmlnode child in node.Children)
            {
                if (child.Name == "data")
                {
                    // csv is read before data on the child element.
                    return child.GetAttribute("csv") ?? child.GetAttribute("data");
                }
            }
            return null;
        }

        private static Sprite CreateTileSprite(Xmlnode tile, int x, int y, float depth)
        {
            // A "pack" attribute naming an unknown pack falls back to the "texture" attribute;
            // with neither found, the tile has no sprite.
            string packName = tile.GetAttribute("pack");
            if (packName != null)
            {
                TexturePack pack = TexturePackManager.Instance.GetTexturePack(packName);
                if (pack != null)
                {
                    return new AnimatedSprite(x, y, 0f, pack) { Id = packName };
                }
            }
            Texture texture = TextureManager.Instance.GetTexture(tile.GetAttribute("texture"));
            if (texture == null)
            {
                return null;
            }
            return new Sprite(x, y, 0f, texture) { Id = texture.Name };
        }

        private void ReadObject(TileGrid grid, Xmlnode node)
        {
            // The id falls back to the "name" attribute and is null when both are missing.
            string id = node.GetAttribute("id") ?? node.GetAttribute("name");
            // The kind falls back to the "type" attribute, then to ActorFactory.KIND_ACTOR.
            Actor actor = ActorFactory.CreateActor(node.GetAttribute("kind", node.GetAttribute("type", ActorFactory.KIND_ACTOR)), id, 0, 0);
            ActorFactory.ImportAttributes(actor, node);
            // Runs after the attributes are imported and before actor.Height is read below as the
            // default height.
            actor.Update(0);

            int x;
            int y;
            // Tile coordinates are already y-up and mark the bottom-left corner, so no flip is
            // applied. For example, tile_x 2, tile_y 3 and offset_x 4 give x = 2T + 4 and y = 3T.
            if (node.Attributes.ContainsKey("tile_x") || node.Attributes.ContainsKey("tile_y"))
            {
                x = node.GetIntAttribute("tile_x") * Constants.TILE_SIZE + node.GetIntAttribute("offset_x");
                y = node.GetIntAttribute("tile_y") * Constants.TILE_SIZE + node.GetIntAttribute("offset_y");
            }
            else
            {
                int height = node.GetIntAttribute("height", actor.Height);
                x = (int)Math.Round(node.GetFloatAttribute("x"));
                // The file gives the top-left corner with y down. With a map pixel height of 192,
                // y = 32 and height 32 give 192 - 32 - 32 = 128 for the bottom edge.
                y = _map.PixelHeight - (int)Math.Round(node.GetFloatAttribute("y")) - height;
            }
            // Without a zone set, an object given a size in the map collides on that size.
            if (!ZoneManager.Instance.HasZones(actor.ZonesName ?? actor.TextureName) && node.Attributes.ContainsKey("width") && node.Attributes.ContainsKey("height"))
            {
                var zones = new Zones(actor);
                zones.Add(new Zone(ZoneType.COLLIDE, ZoneShape.SQUARE, 0, 0, node.GetIntAttribute("width"), node.GetIntAttribute("height")));
                actor.Zones = zones;
            }
            actor.X = x;
            actor.Y = y;
            // Called again once the final position and any map-sized zones are set.
            actor.Update(0);

            InteractiveObject interactiveObject = ActorFactory.CreateInteractiveObject(id, actor);
            string solid = node.GetAttribute("solid", "0");
            // "true" and "false" map to the named constants; any other value is read as an integer
            // with default 0, so "2" gives 2.
            interactiveObject.SetSolid(solid == "true" ? InteractiveObject.SolidTrue : solid == "false" ? InteractiveObject.SolidFalse : node.GetIntAttribute("solid", 0));
            foreach (Xmlnode child in node.Children)
            {
                if (child.Name == "event")
                {
                    // Each event child is parsed onto the interactive object, with its type taken
                    // from TileEventType.
                    InteractionParser.Parse(child, interactiveObject, CreateTileEvent);
                }
            }

            grid.SpriteList.Add(actor);
            actor.ParentGrid = grid;
            actor.ParentLayer = grid.ParentLayer;
            // The actor is drawn through its grid, while its interactive object is registered on
            // the map.
            _map.InteractiveObjects.Add(interactiveObject);
        }

        private void ReadZones(Xmlnode node)
        {
            foreach (Xmlnode zoneNode in node.Children)
            {
                if (zoneNode.Name != "zone")
                {
                    continue;
                }
                // A zone without a size covers one tile.
                int width = zoneNode.GetIntAttribute("width", Constants.TILE_SIZE);
                int height = zoneNode.GetIntAttribute("height", Constants.TILE_SIZE);
                // Flipped like objects: x = 0, y = 0, height 16 in a map 192 pixels high gives a
                // bottom edge at 176.
                AddWall(zoneNode.GetIntAttribute("x"), _map.PixelHeight - zoneNode.GetIntAttribute("y") - height, width, height);
            }
        }

        private void AddWall(int x, int y, int width, int height)
        {
            // Each wall is its own Zones holding one square collide zone at local 0,0, moved to
            // x,y.
            var zones = new Zones();
            zones.Add(new Zone(ZoneType.COLLIDE, ZoneShape.SQUARE, 0, 0, width, height));
            zones.UpdatePosition(x, y);
            _map.Zones.Add(zones);
        }

        private void ReadLights(Xmlnode node)
        {
            foreach (Xmlnode lightNode in node.Children)
            {
                if (lightNode.Name != "light")
                {
                    continue;
                }
                var light = new Light(lightNode.GetAttribute("id"));
                light.ImportAttributes(lightNode);
                // Only the y value is turned over, with no size subtracted, so the light's file
                // position maps to the same point in y-up space.
                light.Y = _map.PixelHeight - light.Y;
                _map.Lights.Add(light);
            }
        }
    }
}
