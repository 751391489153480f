/*
 * Builds a save record from the singleton components (story, level, interactives, light, scene,
 * camera, sound) and applies one back to them. Restoring is a two-call sequence:
 * PrepareRestoreState may hold a persistence manager that the next RestoreState uses once to
 * rebuild the hero, and without it the global PersistenceManager instance is used. Saving reads
 * the map state through SaveMap and its music and ambient helpers. Restoring mirrors this through
 * RestoreMap, which only runs when the loaded map is the one the record describes.
 */
using System;
using game.actor;
using game.camera;
using game.component;
using game.level;
using game.light;
using game.logger;
using game.persistence.compact;
using game.persistence.pojo;
using game.sound;
using game.sprite;
using game.story;
using game.util;
using Microsoft.Xna.Framework;

namespace game.persistence
{
    /// <summary>
    /// Turns the running game into a save record and back: story, map, hero position and
    /// orientation, and the map's live state (global light, background, camera boundaries, the
    /// musics and ambients playing). Actors, inventory and variables travel in the record's own
    /// blobs (see CompactPersistenceManager).
    /// </summary>
    public static class PersistenceRecordsManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PersistenceRecordsManager));

        /// <summary>
        /// Set by PrepareRestoreState and consumed by the next RestoreState, which falls back to
        /// PersistenceManager.Instance when it is null. It is static, so only one pending
        /// restoration is held at a time.
        /// </summary>
        private static IPersistenceManager _restoringManager;

        /// <summary>
        /// Before a save is read: stops the sounds and drops the running map and its objects (the
        /// hero too) without saving them, so that loading the saved map starts clean.
        /// </summary>
        public static void PrepareRestoreState(IPersistenceManager persistenceManager)
        {
            Logger.Info("Preparing state restoration");
            _restoringManager = persistenceManager;
            SoundMusicComponent.Instance.StopAll(false);
            LevelComponent.Instance.ResetCurrentMap();
            InteractivesComponent.Instance.Reset();
        }

        /// <summary>
        /// A record of the current state, named stateName and dated now. X and Y are the hero's tile.
        /// </summary>
        public static T SaveState<T>(string stateName) where T : SavePojo, new()
        {
            T pojo = new T();
            StoryManager story = StoryManager.Instance;
            // Null when no story is current; RestoreState writes it back as is.
            pojo.StoryId = story.CurrentStory?.Id;
            pojo.Name = stateName;
            pojo.Date = TimeUtil.ToUnixTimeMilliseconds();
            pojo.Map = LevelComponent.Instance.CurrentMapName;
            pojo.GameId = story.GameId;
            pojo.TimePlayed = story.TimePlayed;

            // The same lookup is RestoreState's fallback hero. With no hero, X, Y and Orientation
            // keep the defaults of T.
            Hero hero = InteractivesComponent.Instance.GetHero(false);
            if (hero != null)
            {
                pojo.X = hero.TileX;
                pojo.Y = hero.TileY;
                // Saved by name; RestoreState turns it back with OrientationType.FromName and
                // leaves the hero's orientation alone when that gives null.
                pojo.Orientation = hero.CurrentOrientation?.Name;
            }

            // The map state is tagged with pojo.Map, and RestoreState applies it only when that
            // name matches the map actually loaded.
            pojo.MapPojo = SaveMap(pojo.Map);
            return pojo;
        }

        private static MapPojo SaveMap(string mapName)
        {
            MapPojo mapPojo = new MapPojo
            {
                Name = mapName,
                GlobalLightOn = LightComponent.Instance.GlobalLightOn,
                GlobalLightColor = ExportColor(LightComponent.Instance.GlobalLightColor),
                BackgroundColor = ExportColor(SceneComponent.Instance.BackgroundColor)
            };

            // Boundaries are written only when the camera has them; otherwise the four fields stay
            // 0, which RestoreMap reads as no saved boundaries.
            Camera camera = Camera.Get();
            if (camera != null && camera.HasBoundaries)
            {
                mapPojo.CameraBoundariesLeft = camera.BoundariesLeft;
                mapPojo.CameraBoundariesRight = camera.BoundariesRight;
                mapPojo.CameraBoundariesTop = camera.BoundariesTop;
                mapPojo.CameraBoundariesBottom = camera.BoundariesBottom;
            }

            SoundMusicComponent sound = SoundMusicComponent.Instance;
            mapPojo.MusicPojo1 = SaveMusic(sound.PlayingMusicChannel1);
            mapPojo.MusicPojo2 = SaveMusic(sound.PlayingMusicChannel2);
            mapPojo.AmbientPojo1 = SaveAmbient(sound.PlayingAmbientChannel1);
            mapPojo.AmbientPojo2 = SaveAmbient(sound.PlayingAmbientChannel2);
            return mapPojo;
        }

        private static MusicPojo SaveMusic(MusicPlay musicPlay)
        {
            // An idle channel, or one with no music, gives a null entry, which RestoreMusic skips
            // after its channel has been stopped.
            if (musicPlay?.Music == null)
            {
                return null;
            }

            return new MusicPojo
            {
                Name = musicPlay.Music.Name,
                Channel = musicPlay.Channel,
                Volume = musicPlay.Volume,
                Loop = musicPlay.Loop
            };
        }

        private static AmbientPojo SaveAmbient(AmbientPlay ambientPlay)
        {
            if (ambientPlay?.Ambient == null)
            {
                return null;
            }

            return new AmbientPojo
            {
                Name = ambientPlay.Ambient.Name,
                Source = ambientPlay.Source?.InteractiveObject?.Id ?? ambientPlay.Source?.Id,
                Channel = ambientPlay.Channel,
                MaxVolume = ambientPlay.MaxVolume,
                MaxRadius = ambientPlay.MaxRadius,
                MinRadius = ambientPlay.MinRadius,
                Loop = ambientPlay.Loop
            };
        }

        /// <summary>
        /// Puts the saved state back: the story, the saved map loaded with the hero on its tile (no
        /// autosave), the hero's saved state (and exact position for a manual save: an autosave was
        /// made at the map's entry) with the light of his item in hand, then the map's saved light,
        /// background, camera and sounds.
        /// </summary>
        public static void RestoreState(SavePojo pojo)
        {
            Logger.Info("Restoring state {0} : map {1} at ({2},{3})", pojo.Name, pojo.Map, pojo.X, pojo.Y);
            StoryManager story = StoryManager.Instance;
            story.CurrentStoryId = pojo.StoryId;
            story.GameId = pojo.GameId;
            story.TimePlayed = pojo.TimePlayed;

            LevelComponent.Instance.LoadLevel(pojo.Map, pojo.X, pojo.Y, 0, 0, true, false, false);

            // The prepared manager is read and cleared in one place, so a later RestoreState
            // without a new prepare call uses the global manager.
            IPersistenceManager persistenceManager = _restoringManager ?? PersistenceManager.Instance;
            _restoringManager = null;
            // RestoreHero is reached only when the manager's actor part is the compact one, and
            // its argument is true when the record's AutosaveId is 0. If it yields null, the hero
            // the level load created is used instead.
            Hero hero = (persistenceManager?.ActorPersistenceManager as CompactActorPersistenceManager)?.RestoreHero(pojo.AutosaveId == 0)
                        ?? InteractivesComponent.Instance.GetHero(false);
            // Runs after the hero's saved state is back, so the light follows the item he now
            // holds.
            hero?.UpdateEquipedLight();
            OrientationType orientation = OrientationType.FromName(pojo.Orientation);
            if (hero != null && orientation != null)
            {
                hero.SetCurrentOrientation(orientation, false);
            }

            MapPojo mapPojo = pojo.MapPojo;
            // A record with no map state, or one taken from another map, leaves light, background,
            // camera and sounds as the level load set them.
            if (mapPojo?.Name != null && mapPojo.Name == LevelComponent.Instance.CurrentMapName)
            {
                RestoreMap(mapPojo);
            }

            Camera camera = Camera.Get();
            if (camera != null && hero != null)
            {
                // The camera tracks the hero and centres on him at once, after RestoreMap may have
                // changed its boundaries.
                camera.TrackedSprite = hero;
                camera.CenterOnSprite();
            }
        }

        private static void RestoreMap(MapPojo mapPojo)
        {
            LightComponent light = LightComponent.Instance;
            light.GlobalLightOn = mapPojo.GlobalLightOn;
            light.GlobalLightColor = ColorUtil.ImportColor(mapPojo.GlobalLightColor, light.GlobalLightColor);
            SceneComponent.Instance.BackgroundColor = ColorUtil.ImportColor(mapPojo.BackgroundColor, SceneComponent.Instance.BackgroundColor);

            Camera camera = Camera.Get();
            // All four at 0 means SaveMap found no boundaries, so the map's own are kept; any
            // non-zero side restores all four. SetBoundaries takes them in left, bottom, right,
            // top order.
            if (camera != null && (mapPojo.CameraBoundariesLeft != 0 || mapPojo.CameraBoundariesRight != 0
                                   || mapPojo.CameraBoundariesTop != 0 || mapPojo.CameraBoundariesBottom != 0))
            {
                camera.SetBoundaries(mapPojo.CameraBoundariesLeft, mapPojo.CameraBoundariesBottom,
                    mapPojo.CameraBoundariesRight, mapPojo.CameraBoundariesTop);
            }

            // the saved sounds replace what the map's start scripts played
            try
            {
                // A failure here is only logged; the light, background and camera set above stay
                // applied.
                SoundMusicComponent sound = SoundMusicComponent.Instance;
                // Music channels are stopped by constant and ambients by their play objects, so a
                // channel with no saved sound ends up silent.
                sound.StopMusic(SoundMusicComponent.CHANNEL_MUSIC_1);
                sound.StopMusic(SoundMusicComponent.CHANNEL_MUSIC_2);
                StopAmbient(sound.PlayingAmbientChannel1);
                StopAmbient(sound.PlayingAmbientChannel2);
                RestoreMusic(mapPojo.MusicPojo1);
                RestoreMusic(mapPojo.MusicPojo2);
                RestoreAmbient(mapPojo.AmbientPojo1);
                RestoreAmbient(mapPojo.AmbientPojo2);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while restoring the sounds of map {0}", mapPojo.Name);
            }
        }

        private static void RestoreMusic(MusicPojo musicPojo)
        {
            // A saved name that GetMusic no longer finds leaves this channel silent.
            Music music = musicPojo?.Name != null ? SoundMusicComponent.Instance.GetMusic(musicPojo.Name) : null;
            if (music == null)
            {
                return;
            }

            SoundMusicComponent.Instance.Play(new MusicPlay
            {
                Music = music,
                Channel = musicPojo.Channel ?? SoundMusicComponent.CHANNEL_MUSIC_1,
                Volume = musicPojo.Volume,
                Loop = musicPojo.Loop
            }, SoundMusicComponent.DEFAULT_FADE_IN);
        }

        private static void StopAmbient(AmbientPlay ambientPlay)
        {
            if (ambientPlay != null)
            {
                SoundMusicComponent.Instance.Stop(ambientPlay, false);
            }
        }

        private static void RestoreAmbient(AmbientPojo ambientPojo)
        {
            Ambient ambient = ambientPojo?.Name != null ? SoundMusicComponent.Instance.GetAmbient(ambientPojo.Name) : null;
            if (ambient == null)
            {
                return;
            }

            // Passes null here, where RestoreMusic passes DEFAULT_FADE_IN.
            SoundMusicComponent.Instance.Play(new AmbientPlay
            {
                Ambient = ambient,
                Source = InteractivesComponent.Instance.GetInteractiveObject(ambientPojo.Source)?.Actor,
                Channel = ambientPojo.Channel ?? SoundMusicComponent.CHANNEL_AMBIENT_1,
                MaxVolume = ambientPojo.MaxVolume,
                MaxRadius = ambientPojo.MaxRadius,
                MinRadius = ambientPojo.MinRadius,
                Loop = ambientPojo.Loop
            }, null);
        }

        /// <summary>
        /// RRGGBBAA, as ColorUtil reads it.
        /// </summary>
        private static string ExportColor(Color color)
        {
            // Each byte becomes two upper-case hex digits: R=255, G=128, B=0, A=255 gives
            // FF8000FF.
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.R, color.G, color.B, color.A);
        }
    }
}
