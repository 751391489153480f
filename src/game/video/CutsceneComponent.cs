using System;
using System.Collections.Generic;
using System.IO;
using game.common;
using game.logger;
using game.persistence;
using game.storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace game.video
{
    /// <summary>
    /// Drawable component that hosts the cutscene player: it builds the player on initialization
    /// (through GetCutscenePlayer) and forwards updates, draws and resizes to it. The game keeps it
    /// disabled and hidden; a playing cutscene enables and shows it. It also keeps the list of the
    /// videos the player has watched, which the extras screens read.
    /// </summary>
    public class CutsceneComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(CutsceneComponent));

        /// <summary>
        /// Folder of the videos, their soundtracks and subtitle files, under the media folder.
        /// </summary>
        public static readonly string FOLDER_VIDEO = "video";

        /// <summary>
        /// Storage file of the watched video ids.
        /// </summary>
        private const string WatchedVideosPath = "v.dbx";

        /// <summary>
        /// Builds the cutscene player of this platform; Android sets its own. By default the video
        /// player, or the slideshow when videos are turned off or cannot be played.
        /// </summary>
        public static Func<global::game.Game, CutscenePlayer> GetCutscenePlayer = DefaultCutscenePlayer;

        private static readonly Lazy<CutsceneComponent> Lazy = new Lazy<CutsceneComponent>(() => new CutsceneComponent());

        public static CutsceneComponent Instance => Lazy.Value;

        // Ids (lower case) of the videos started at least once, kept in storage.
        private List<string> _watchedVideos;

        private CutsceneComponent()
        {
        }

        public ContentManager ContentManager { get; set; }

        /// <summary>
        /// The player in use; a player that fails to start may put another one here.
        /// </summary>
        public CutscenePlayer CutscenePlayer { get; set; }

        public bool IsPlaying => CutscenePlayer != null && CutscenePlayer.IsPlaying;

        public override void Initialize()
        {
            base.Initialize();

            if (CutscenePlayer == null)
            {
                try
                {
                    CutscenePlayer = GetCutscenePlayer(Game as global::game.Game);
                    Logger.Info("Cutscene player : {0}", CutscenePlayer.GetType());
                    CutscenePlayer.Initialize();
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while initializing the cutscene player - using the slideshow");
                    CutscenePlayer = new SlideshowCutscenePlayer();
                    CutscenePlayer.Initialize();
                }
            }
        }

        private static CutscenePlayer DefaultCutscenePlayer(global::game.Game game)
        {
            if (!global::game.Game.NoVideo)
            {
                var videoCutscenePlayer = new VideoCutscenePlayer();
                if (videoCutscenePlayer.CheckLib())
                {
                    return videoCutscenePlayer;
                }
            }
            return new SlideshowCutscenePlayer();
        }

        /// <summary>
        /// Plays a cutscene; the callback runs once it has ended, or at once if no player is set.
        /// </summary>
        public bool PlayCutscene(string id, Action callback)
        {
            if (CutscenePlayer == null)
            {
                Logger.Error("No cutscene player to play {0}", id);
                callback?.Invoke();
                return false;
            }
            return CutscenePlayer.PlayCutscene(id, callback);
        }

        /// <summary>
        /// Stops the playing cutscene without calling back.
        /// </summary>
        public bool Abort()
        {
            return CutscenePlayer != null && CutscenePlayer.Abort();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            CutscenePlayer?.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            CutscenePlayer?.Draw(gameTime);
        }

        public override void Resize(Rectangle bounds)
        {
            base.Resize(bounds);
            CutscenePlayer?.Resize(bounds);
        }

        public override void Reset()
        {
            base.Reset();
            CutscenePlayer?.Reset();
        }

        #region watched videos

        /// <summary>
        /// Every video counts as watched when the videos are unlocked (debug switch).
        /// </summary>
        public bool IsVideoWatched(string id)
        {
            if (global::game.Game.UnlockVideos)
            {
                return true;
            }
            LoadWatchedVideos();
            return id != null && _watchedVideos.Contains(id.ToLowerInvariant());
        }

        /// <summary>
        /// Records the video as watched and saves the list if it is new.
        /// </summary>
        public void SetVideoWatched(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                return;
            }
            LoadWatchedVideos();
            string key = id.ToLowerInvariant();
            if (_watchedVideos.Contains(key))
            {
                return;
            }
            _watchedVideos.Add(key);
            SaveWatchedVideos();
        }

        private void LoadWatchedVideos()
        {
            if (_watchedVideos != null)
            {
                return;
            }
            _watchedVideos = new List<string>();
            Tuple<Stream, Action> tuple = null;
            try
            {
                if (!StorageManager.Instance.FileExists(WatchedVideosPath, out bool exists) || !exists)
                {
                    return;
                }
                tuple = StorageManager.Instance.Read(WatchedVideosPath, true);
                using (Stream stream = tuple.Item1)
                {
                    if (stream != null)
                    {
                        List<string> watched = PersistenceManager.Deserialize<ListStringSerializable>(stream).Data;
                        if (watched != null)
                        {
                            _watchedVideos.AddRange(watched);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading watched video list");
            }
            finally
            {
                tuple?.Item2?.Invoke();
            }
        }

        private void SaveWatchedVideos()
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    ListStringSerializable wrapper = new ListStringSerializable();
                    wrapper.Data.AddRange(_watchedVideos);
                    PersistenceManager.Serialize(ms, wrapper);
                    StorageManager.Instance.WriteBytes(WatchedVideosPath, ms.ToArray(), true, "vid");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while saving watched video list");
            }
        }

        #endregion
    }
}
