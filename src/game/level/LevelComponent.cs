using System;
using game.actor;
using game.ai;
using game.am;
using game.camera;
using game.common;
using game.component;
using game.interaction;
using game.interaction.evnt;
using game.interaction.evnt.map;
using game.interaction.evnt.tile;
using game.interactive;
using game.light;
using game.logger;
using game.manager;
using game.manager.update;
using game.model;
using game.persistence;
using game.sprite;
using game.story;
using game.timer;
using game.tmx;
using game.ui;
using game.xml;
using Microsoft.Xna.Framework;

namespace game.level
{
    /// <summary>
    /// Loads levels and runs the current one. A level is the map file
    /// Content/data/level/&lt;name&gt; (see TmxMapReader), plus, when it exists, its custom map class
    /// game.level.custo.Map_&lt;name&gt;. Positions given to LoadLevel are tiles of the game's grid
    /// (x to the right, y up, tile (0, 0) at the bottom-left of the map) and a pixel offset.
    /// </summary>
    public class LevelComponent : MonogameComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LevelComponent));

        private static readonly Lazy<LevelComponent> Lazy = new Lazy<LevelComponent>(() => new LevelComponent());

        public static LevelComponent Instance => Lazy.Value;

        public static readonly string LevelPath = "{0}/data/level/{1}";

        public const string CUSTOM_MAP_PREFIX = "game.level.custo.Map_";

        /// <summary>
        /// Length of the fade from black when a level starts, in ms.
        /// </summary>
        public static int FadeTime = 500;

        private readonly UpdatableList _updatables = new UpdatableList();

        private LevelComponent()
        {
        }

        public Map CurrentMap { get; private set; }

        public CustomMap CurrentCustomMap { get; private set; }

        public string CurrentMapName => CurrentMap?.Name;

        /// <summary>
        /// Things the level steps each update while the game is not frozen (script pollers).
        /// </summary>
        public UpdatableList Updatables => _updatables;

        /// <summary>
        /// Forgets the current level without leaving it (no ON_END script, no actor save), so the
        /// next load starts clean; its custom map's exit hook runs.
        /// </summary>
        public void ResetCurrentMap()
        {
            CurrentCustomMap?.ExitCustomMap();
            CurrentMap = null;
            CurrentCustomMap = null;
            _updatables.Clear();
            TileLayerComponent.Instance.Clear();
            SectorsManager.Instance.ResetSectors();
            LightComponent.Instance.Reset();
            PathFinderComponent.Instance.SetMap(null);
        }

        /// <summary>
        /// Leaves the current level (exit script, ON_END, actor states saved) and loads this one,
        /// with the hero at tile (x, y) plus the pixel offset. fadeIn fades from black;
        /// initialLoading tells the actor persistence this is a first visit; save writes the
        /// automatic save once the level is built. Errors are logged; the game goes on without a
        /// level.
        /// </summary>
        public void LoadLevel(string name, int x, int y, int offsetX, int offsetY = 0, bool fadeIn = true, bool initialLoading = false, bool save = false)
        {
            Logger.Info("Loading level {0} at ({1},{2}) +({3},{4})", name, x, y, offsetX, offsetY);
            try
            {
                LeaveCurrentMap();

                string path = string.Format(LevelPath, SettingsGlobal.ContentDirectory, name);
                Xmlnode root = XmlManager.Instance.GetXml(path);
                Map map = new TmxMapReader().Read(name, root);
                StartMap(map, x, y, offsetX, offsetY, fadeIn, initialLoading, save);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading level " + name);
            }
        }

        private void LeaveCurrentMap()
        {
            if (CurrentMap == null)
            {
                return;
            }
            Hero hero = InteractivesComponent.Instance.GetHero(false);
            try
            {
                CurrentCustomMap?.ExitCustomMap();
                CurrentMap.GetEventForType(MapEventType.ON_END)?.Resolve(hero, hero);
                PersistenceManager.Instance?.ActorPersistenceManager?.SaveActors();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while leaving level " + CurrentMap.Name);
            }
            // Its exit hook ran above.
            CurrentCustomMap = null;
            ResetCurrentMap();
        }

        private void StartMap(Map map, int x, int y, int offsetX, int offsetY, bool fadeIn, bool initialLoading, bool save)
        {
            CurrentMap = map;

            // Objects and layers
            InteractivesComponent interactives = InteractivesComponent.Instance;
            interactives.ClearLevelObjects();
            foreach (InteractiveObject interactiveObject in map.InteractiveObjects)
            {
                interactives.AddInteractiveObject(interactiveObject);
            }
            TileLayerComponent.Instance.SetTileLayers(map.TileLayers, map.Width, map.Height);

            // The hero keeps from level to level
            Hero hero = interactives.GetHero(false);
            int heroX = x * constants.Constants.TILE_SIZE + offsetX;
            int heroY = y * constants.Constants.TILE_SIZE + offsetY;
            if (hero == null)
            {
                hero = ActorFactory.CreateHero(heroX, heroY);
                interactives.SetHero(hero);
            }
            else
            {
                interactives.SetHero(hero);
                hero.X = heroX;
                hero.Y = heroY;
            }
            hero.MoveVectors.Clear();
            hero.Update(0);
            TileLayerComponent.Instance.AddSprite(map.DefaultActorGrid, hero);

            // The level's own code
            CurrentCustomMap = CreateCustomMap(map.Name);
            if (CurrentCustomMap != null)
            {
                CurrentCustomMap.Map = map;
                CurrentCustomMap.InitCustomMap();
            }

            try
            {
                PersistenceManager.Instance?.ActorPersistenceManager?.RestoreActors(initialLoading);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while restoring the actors of " + map.Name);
            }

            // Collision sectors, once the custom map and the saved states have placed and shaped the zones
            SectorsManager.Instance.InitMapSectors();
            SectorsManager.Instance.InitInteractiveSectors();

            // Scene, lights, paths, camera
            SceneComponent.Instance.BackgroundColor = map.BackgroundColor;
            LightComponent.Instance.SetLevelLights(map.Lights, map.GlobalLightOn, map.GlobalLightColor);
            hero.UpdateEquipedLight();
            PathFinderComponent.Instance.SetMap(map);
            Camera camera = Camera.Get();
            if (camera != null)
            {
                camera.Frozen = false;
                camera.SetBoundaries(0, 0, map.PixelWidth, map.PixelHeight);
                camera.TrackedSprite = hero;
                camera.CenterOnSprite();
            }

            if (save)
            {
                try
                {
                    PersistenceManager.Instance?.SaveStateAuto(map.Name, x, y, hero.CurrentOrientation ?? OrientationType.DOWN);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while saving on entering " + map.Name);
                }
            }

            // Start: ON_BEFORE_START, the script pollers, the fade, ON_START
            ResolveMapEvent(map.GetEventForType(MapEventType.ON_BEFORE_START), hero);
            ResolveMapEvent(StoryManager.Instance.WaitingBeforeStartEvent, hero);
            StartJavaEvents(map, hero);
            if (fadeIn)
            {
                ScreenFaderComponent.Instance.SetBlack(true);
                ScreenFaderComponent.Instance.StartFadeOut(FadeTime);
            }
            ResolveMapEvent(map.GetEventForType(MapEventType.ON_START), hero);
            ResolveMapEvent(StoryManager.Instance.WaitingStartEvent, hero);
            Logger.Info("Level {0} started", map.Name);
        }

        private static void ResolveMapEvent(MapEvent mapEvent, Hero hero)
        {
            if (mapEvent == null)
            {
                return;
            }
            try
            {
                mapEvent.Resolve(hero, hero);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error in map event " + mapEvent.TypeName);
            }
        }

        private static CustomMap CreateCustomMap(string name)
        {
            Type type = Type.GetType(CUSTOM_MAP_PREFIX + name);
            if (type == null || !typeof(CustomMap).IsAssignableFrom(type))
            {
                return null;
            }
            Logger.Info("Custom map {0}", type.Name);
            return (CustomMap)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Starts polling the tests of the ON_JAVA_EVENT events of the map and of its objects.
        /// </summary>
        private void StartJavaEvents(Map map, Hero hero)
        {
            if (CurrentCustomMap == null)
            {
                return;
            }
            foreach (MapEvent mapEvent in map.GetEventsForType(MapEventType.ON_JAVA_EVENT))
            {
                StartJavaEvent(mapEvent, mapEvent.JavaEventName, hero, hero);
            }
            foreach (InteractiveObject interactiveObject in map.InteractiveObjects)
            {
                foreach (Interaction interaction in interactiveObject.Interactions)
                {
                    if (interaction is TileEvent tileEvent && tileEvent.EventType == TileEventType.ON_JAVA_EVENT)
                    {
                        StartJavaEvent(tileEvent, tileEvent.JavaEventName, hero, interactiveObject.Actor);
                    }
                }
            }
        }

        private void StartJavaEvent(Interaction evnt, string name, Actor activator, Actor activated)
        {
            if (name == null || !CurrentCustomMap.CustomEvents.TryGetValue(name, out JavaEventTest test))
            {
                Logger.Warn("No custom event {0} in the current map", name);
                return;
            }
            if (test.Init(evnt))
            {
                _updatables.Add(new JavaEventPoller(test, evnt, activator, activated));
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (CurrentMap == null)
            {
                return;
            }
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            // The custom map runs even while a menu freezes the game (it may watch the UI).
            try
            {
                CurrentCustomMap?.Update(elapsedMilliseconds);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error in custom map update");
            }

            if (!UiComponent.Instance.IsGameFrozen)
            {
                _updatables.Update(elapsedMilliseconds);
            }
        }

        public override void Reset()
        {
            ResetCurrentMap();
        }
    }
}
