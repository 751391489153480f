/*
 * Plays sound effects, musics and ambients through the audio engine and keeps their state from
 * frame to frame. Most public methods take _sync, change the list of playing effects or the
 * per-channel music and ambient records, and queue finished callbacks instead of calling them.
 * Update then advances fades, moves 3D positions to follow their sprites, notices channels that
 * have ended, starts a music's main part or its chained successor, and runs the queue outside the
 * lock. Effects come from a path-keyed least-recently-used cache of loaded sounds, while each
 * music or ambient loads its own streamed sound and disposes it when it ends. Initialize must
 * succeed before anything plays, and Update must run every frame for fades, chains and callbacks
 * to move on.
 */
using System;
using System.Collections.Generic;
using ChaiFoxes.FMODAudio;
using game.camera;
using game.common;
using game.logger;
using game.sprite;
using Microsoft.Xna.Framework;

namespace game.sound
{
  /// <summary>
  /// Sound player over the audio engine (namespace ChaiFoxes.FMODAudio). Sound effects are loaded once and kept in a cache of
  /// SoundCacheEntryCount sounds (the least recently played unused ones go first); musics and
  /// ambients are streamed from their files. Effects may take an exclusive named channel and a
  /// source sprite (then they are heard in 3D from it, the listener being the camera, CameraHeight
  /// above the map); musics play on "Music1"/"Music2" (intro once, then the main part), ambients on
  /// "Ambient1"/"Ambient2". Fades, end callbacks and positions are updated in Update. As with the
  /// engine's channel end callbacks, a finished callback runs when its sound ends for any reason
  /// (played out, stopped, replaced), on the next Update.
  /// </summary>
  public class FMODPlayer : ISoundPlayer
  {
    private static readonly Logger Logger = LogManager.GetLogger (typeof (FMODPlayer));

    /// <summary>
    /// Loaded sound effects kept at once; phones set fewer.
    /// </summary>
    public static int SoundCacheEntryCount = 64;

    /// <summary>
    /// Engine channels playing at once.
    /// </summary>
    public static int MaxChannels = 256;

    /// <summary>
    /// Distances (map pixels, from the listener above the camera) of a sprite's sound: full volume
    /// up to the first, silent from the second.
    /// </summary>
    public static float SoundMinDistance = 200f;
    public static float SoundMaxDistance = 900f;

    /// <summary>
    /// Guards every list, dictionary and counter below. Every method that touches them holds it,
    /// and because the lock is re-entrant, helpers that lock again inside a held lock (Later, and
    /// Play called from ChainMusic) do not deadlock.
    /// </summary>
    private readonly object _sync = new object ();

    /// <summary>
    /// Set only by a successful Initialize. While it is false, Update does nothing and play
    /// requests fail at once, queuing their callback.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Keyed by the full media path from MediaPath, so two effects that share a file share one
    /// loaded sound.
    /// </summary>
    private readonly Dictionary<string, CachedSound> _soundCache = new Dictionary<string, CachedSound> ();
    /// <summary>
    /// Grows by one on every load or cache hit and is copied into LastUse, so the smallest LastUse
    /// marks the least recently used entry. For example, sounds last used at ticks 3, 7 and 5 are
    /// released in the order 3, 5, 7.
    /// </summary>
    private long _cacheClock;

    /// <summary>
    /// Effects started by Play that have not yet been seen to end; StopPlaying and UpdateSounds
    /// remove entries and queue their callbacks.
    /// </summary>
    private readonly List<PlayingSound> _playingSounds = new List<PlayingSound> ();
    /// <summary>
    /// Maps a lower-cased effect name to the sprite ids it may not play from, with AnySource
    /// standing for every source.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> _preventedSounds = new Dictionary<string, HashSet<string>> ();

    /// <summary>
    /// One record per music channel name. The entry stays while the channel plays, fades out, waits
    /// between intro and main part, or waits for a chained music.
    /// </summary>
    private readonly Dictionary<string, MusicChannel> _musicChannels = new Dictionary<string, MusicChannel> ();
    private readonly Dictionary<string, AmbientChannel> _ambientChannels = new Dictionary<string, AmbientChannel> ();

    /// <summary>
    /// Callbacks due, run at the start of the next Update outside of any lock.
    /// </summary>
    private readonly List<Action> _pendingCallbacks = new List<Action> ();

    /// <summary>
    /// Marker in the blocked-source sets meaning any source, including effects played with no
    /// sprite.
    /// </summary>
    private const string AnySource = "*";

    #region state classes

    /// <summary>
    /// Cache entry holding the loaded sound and the clock tick of its last use.
    /// </summary>
    private class CachedSound
    {
      public Sound Sound;
      public long LastUse;
    }

    /// <summary>
    /// One effect in flight. Paused records that the player paused it, so PauseStartAllSounds
    /// resumes only the channels it paused.
    /// </summary>
    private class PlayingSound
    {
      public SoundFx Fx;
      public Sprite Source;
      public string ChannelName;
      public Channel Channel;
      public Action Callback;
      public bool Paused;
    }

    /// <summary>
    /// Volume ramp of a music or ambient channel, from Level to Target over the remaining time.
    /// </summary>
    private class Fade
    {
      /// <summary>
      /// Starts at full level, so a channel with no fade plays at its set volume.
      /// </summary>
      public float Level = 1f;
      public float Target = 1f;
      public int Remaining;
      /// <summary>
      /// Set only by fade-outs; the update loops end the channel once Step reports that the target
      /// is reached.
      /// </summary>
      public bool StopWhenDone;
      /// <summary>
      /// Multicast: each stop that fades adds its callback, and EndMusic queues them all.
      /// </summary>
      public Action DoneCallback;

      /// <summary>
      /// A duration of zero or less jumps straight to the target, and Step then reports done on its
      /// next call.
      /// </summary>
      public void Start (float target, int duration)
      {
        Target = target;
        Remaining = Math.Max (0, duration);
        if (Remaining == 0)
        {
          Level = target;
        }
      }

      /// <summary>
      /// True when the ramp has just reached its target.
      /// </summary>
      public bool Step (int elapsedMilliseconds)
      {
        // A finished or instant ramp keeps returning true on every later call, so callers act on
        // it only together with StopWhenDone.
        if (Remaining <= 0)
        {
          Level = Target;
          return true;
        }
        // Clamping to Remaining keeps a long frame from overshooting the target.
        int step = Math.Min (elapsedMilliseconds, Remaining);
        // Moves the level by the share of the remaining gap that this step takes of the remaining
        // time, which gives a straight ramp. From 1 to 0 over 1000 ms in 250 ms frames, the level
        // goes to 0.75 (1 - 1×250/1000), then 0.5 (0.75 - 0.75×250/750), and so on.
        Level += (Target - Level) * step / Remaining;
        Remaining -= step;
        if (Remaining <= 0)
        {
          Level = Target;
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// State of one music channel. InIntro is true while the intro plays and Main waits; ChainPlay,
    /// ChainCallback and Chained hold a music queued by ChainMusic until the current one runs out.
    /// </summary>
    private class MusicChannel
    {
      public string Name;
      public MusicPlay Play;
      public Sound Intro;
      public Sound Main;
      public Channel Channel;
      public bool InIntro;
      public Action Callback;
      public MusicPlay ChainPlay;
      public Action ChainCallback;
      public bool Chained;
      public readonly Fade Fade = new Fade ();

      /// <summary>
      /// Playing, or about to go on with its main part or a chained music.
      /// </summary>
      public bool IsActive => (Channel != null && Channel.IsPlaying) || (InIntro && Main != null) || Chained;
    }

    /// <summary>
    /// State of one ambient channel; Sound is the streamed sound owned by this record and disposed
    /// by EndAmbient.
    /// </summary>
    private class AmbientChannel
    {
      public AmbientPlay Play;
      public Sound Sound;
      public Channel Channel;
      public Action Callback;
      public bool Paused;
      public readonly Fade Fade = new Fade ();
    }

    #endregion

    /// <summary>
    /// Starts the engine with the application base directory and MaxChannels, so MaxChannels must
    /// be set before this call. On failure the error is logged, false is returned, and the player
    /// stays inert.
    /// </summary>
    public bool Initialize ()
    {
      try
      {
        FMODManager.Init (AppContext.BaseDirectory, MaxChannels);
        _initialized = true;
        Logger.Info ("Audio engine started (cache of {0} sounds, {1} channels)", SoundCacheEntryCount, MaxChannels);
        return true;
      }
      catch (Exception e)
      {
        Logger.Error (e, "Error while starting the audio engine");
        return false;
      }
    }

    /// <summary>
    /// Shortcut to the shared component that holds the volume settings, the on/off switches and the
    /// record of what plays on the named channels.
    /// </summary>
    private static SoundMusicComponent Component => SoundMusicComponent.Instance;

    private static string MediaPath (string relativePath)
    {
      // Fills the media folder pattern with the content directory and appends the relative path
      // with backslashes turned into slashes, so a path written as sfx\door.wav ends in
      // sfx/door.wav.
      return string.Format (SoundMusicComponent.FOLDER_MEDIA, SettingsGlobal.ContentDirectory) + "/" + relativePath.Replace ('\\', '/');
    }

    public void Update (GameTime gameTime)
    {
      if (!_initialized)
      {
        return;
      }

      // Runs first the callbacks queued between frames by the public methods, before this frame's
      // changes.
      RunPendingCallbacks ();

      // Truncated to whole milliseconds, so a 16.7 ms frame counts as 16 ms for the fades.
      int elapsedMilliseconds = (int) gameTime.ElapsedGameTime.TotalMilliseconds;
      lock (_sync)
      {
        // The listener is moved before the engine update, so this frame's 3D mixing uses the
        // current camera position.
        UpdateListener ();
        FMODManager.Update ();
        // Runs after the engine update, so channel end states are current when ended effects are
        // removed.
        UpdateSounds ();
        UpdateMusics (elapsedMilliseconds);
        UpdateAmbients (elapsedMilliseconds);
      }

      // Runs the callbacks queued by this frame's endings, outside the lock, so they may start or
      // stop other sounds.
      RunPendingCallbacks ();
    }

    /// <summary>
    /// Stops everything at once and forgets it. Unlike StopAll, the finished callbacks of the
    /// stopped sounds and any callback already queued are dropped and never run, and every block
    /// set by PreventSoundPlaying is lifted too.
    /// </summary>
    public void Reset ()
    {
      lock (_sync)
      {
        foreach (PlayingSound playing in _playingSounds)
        {
          playing.Channel.Stop ();
        }
        _playingSounds.Clear ();
        foreach (MusicChannel music in _musicChannels.Values)
        {
          music.Channel?.Stop ();
        }
        _musicChannels.Clear ();
        foreach (AmbientChannel ambient in _ambientChannels.Values)
        {
          ambient.Channel.Stop ();
        }
        _ambientChannels.Clear ();
        _preventedSounds.Clear ();
        _pendingCallbacks.Clear ();
        Component.PlayingMusicChannel1 = null;
        Component.PlayingMusicChannel2 = null;
        Component.PlayingAmbientChannel1 = null;
        Component.PlayingAmbientChannel2 = null;
      }
    }

    /// <summary>
    /// Effects stop at once either way; musics and ambients fade out over the default time when
    /// fadeOut is set. Callbacks are queued as usual. The key lists are copied because stopping
    /// without a fade removes entries from the dictionaries.
    /// </summary>
    public void StopAll (bool fadeOut)
    {
      int fadeTime = fadeOut ? SoundMusicComponent.DEFAULT_FADE_OUT : 0;
      lock (_sync)
      {
        StopAllSoundsLocked ();
        foreach (string channel in new List<string> (_musicChannels.Keys))
        {
          StopMusicLocked (channel, fadeTime, null);
        }
        foreach (string channel in new List<string> (_ambientChannels.Keys))
        {
          StopAmbientLocked (channel, fadeTime);
        }
      }
    }

    #region sound cache

    /// <summary>
    /// Fills the cache ahead of time so the first play needs no load. The lock is taken per sound,
    /// so Update is not held up for the whole batch. With an empty cache and nothing playing, 70
    /// ids into a cache of 64 keep only the last 64.
    /// </summary>
    public void LoadSounds (ICollection<string> ids)
    {
      if (!_initialized || ids == null)
      {
        return;
      }
      foreach (string id in ids)
      {
        SoundFx sound = Component.GetSound (id);
        if (sound == null || !sound.IsExisting)
        {
          Logger.Warn ("Cannot preload sound {0}", id);
          continue;
        }
        lock (_sync)
        {
          GetSound (sound);
        }
      }
    }

    /// <summary>
    /// The loaded sound of an effect, loading it (and making room in the cache) when needed; null
    /// if it cannot be loaded.
    /// </summary>
    private Sound GetSound (SoundFx soundFx)
    {
      // A disposed entry is treated as missing and reloaded under the same path.
      string path = MediaPath (soundFx.Path);
      if (_soundCache.TryGetValue (path, out CachedSound cached) && !cached.Sound.IsDisposed)
      {
        cached.LastUse = ++_cacheClock;
        return cached.Sound;
      }

      Sound sound;
      try
      {
        // Loaded into memory whole, unlike musics and ambients, which are streamed.
        sound = CoreSystem.LoadSound (path);
      }
      catch (Exception e)
      {
        Logger.Error (e, "Error while loading sound {0}", path);
        return null;
      }

      // Room is made only after a successful load, so a file that fails to load never releases
      // anything.
      MakeRoomInCache ();
      _soundCache [path] = new CachedSound { Sound = sound, LastUse = ++_cacheClock };
      return sound;
    }

    /// <summary>
    /// Releases the least recently played sounds that nothing plays until there is room for one
    /// more; sounds still playing are kept even past the limit.
    /// </summary>
    private void MakeRoomInCache ()
    {
      // Keeps one slot free for the sound about to be added. A limit of zero or less behaves as
      // one: every unused sound is released before the new one goes in.
      while (_soundCache.Count >= Math.Max (1, SoundCacheEntryCount))
      {
        string oldestPath = null;
        long oldestUse = long.MaxValue;
        foreach (KeyValuePair<string, CachedSound> entry in _soundCache)
        {
          // Sounds still heard on a channel are skipped, so they are not released while playing.
          if (entry.Value.LastUse < oldestUse && !IsSoundInUse (entry.Value.Sound))
          {
            oldestUse = entry.Value.LastUse;
            oldestPath = entry.Key;
          }
        }
        // No candidate left means every cached sound is playing; returning here ends the loop
        // instead of spinning on a full cache.
        if (oldestPath == null)
        {
          return;
        }
        _soundCache [oldestPath].Sound.Dispose ();
        _soundCache.Remove (oldestPath);
      }
    }

    /// <summary>
    /// Linear scan of the playing effects. A channel that has ended but has not yet been removed by
    /// UpdateSounds counts as unused.
    /// </summary>
    private bool IsSoundInUse (Sound sound)
    {
      foreach (PlayingSound playing in _playingSounds)
      {
        if (playing.Channel.Sound == sound && playing.Channel.IsPlaying)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Releases every cached sound not being heard right now. The key list is copied because
    /// entries are removed during the loop.
    /// </summary>
    public void ClearUnusedSounds ()
    {
      lock (_sync)
      {
        foreach (string path in new List<string> (_soundCache.Keys))
        {
          Sound sound = _soundCache [path].Sound;
          if (!IsSoundInUse (sound))
          {
            sound.Dispose ();
            _soundCache.Remove (path);
          }
        }
      }
    }

    #endregion

    #region sounds

    /// <summary>
    /// Every early exit still queues finishedCallback, so a caller waiting on it is always
    /// answered, whether the sound is missing, sounds are off, it is blocked or it fails to load.
    /// loopCount goes to the channel as given.
    /// </summary>
    public void Play (SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null)
    {
      lock (_sync)
      {
        if (!_initialized || sound == null || !sound.IsExisting)
        {
          Logger.Warn ("Sound {0} cannot be played", sound);
          Later (finishedCallback);
          return;
        }
        if (!Component.PlaySounds || IsPrevented (sound, sourceSprite?.Id))
        {
          Later (finishedCallback);
          return;
        }

        // A named channel holds one sound: the one playing there gives way.
        if (channel != null)
        {
          StopPlaying (p => p.ChannelName == channel);
        }

        Sound loaded = GetSound (sound);
        if (loaded == null)
        {
          Later (finishedCallback);
          return;
        }

        // Started paused so the loop count, volume and 3D settings are in place before anything is
        // heard; it is unpaused once they are set.
        Channel playingChannel = loaded.Play (true);
        playingChannel.LoopCount = loopCount;
        // The effect's own ceiling times the player's sound volume, for example 0.5 × 0.8 = 0.4.
        playingChannel.Volume = sound.MaxVolume * Component.MaxSoundVolume;
        if (sourceSprite != null)
        {
          // With a source, volume falls off between SoundMinDistance and SoundMaxDistance from the
          // listener, and UpdateSounds refreshes the position from the sprite. Without one, the
          // effect is heard flat at its set volume.
          playingChannel.Mode3D = true;
          playingChannel.MinDistance3D = SoundMinDistance;
          playingChannel.MaxDistance3D = SoundMaxDistance;
          playingChannel.Position3D = new Vector3 (sourceSprite.X, sourceSprite.Y, 0f);
        }
        playingChannel.Paused = false;
        Logger.Debug ("Sound {0} ({1} ms) playing on channel {2}, loops {3}", sound, loaded.Length, channel ?? "-", loopCount);

        _playingSounds.Add (new PlayingSound
        {
          Fx = sound,
          Source = sourceSprite,
          ChannelName = channel,
          Channel = playingChannel,
          Callback = finishedCallback
        });
      }
    }

    /// <summary>
    /// Compares both by reference; a null source matches only effects played without a sprite.
    /// </summary>
    public void Stop (SoundFx sound, Sprite source)
    {
      lock (_sync)
      {
        StopPlaying (p => p.Fx == sound && p.Source == source);
      }
    }

    /// <summary>
    /// Stops every effect played from this sprite; null stops those played without one.
    /// </summary>
    public void Stop (Sprite source)
    {
      lock (_sync)
      {
        StopPlaying (p => p.Source == source);
      }
    }

    /// <summary>
    /// Marks the effects as paused by the player, so PauseStartAllSounds resumes them along with
    /// the others.
    /// </summary>
    public void Pause (Sprite source)
    {
      lock (_sync)
      {
        foreach (PlayingSound playing in _playingSounds)
        {
          if (playing.Source == source)
          {
            playing.Paused = true;
            playing.Channel.Paused = true;
          }
        }
      }
    }

    /// <summary>
    /// Reads the live channel state, so an effect that has ended but has not yet been removed
    /// reports false.
    /// </summary>
    public bool IsSoundPlayingForSprite (SoundFx sound, Sprite source)
    {
      lock (_sync)
      {
        foreach (PlayingSound playing in _playingSounds)
        {
          if (playing.Fx == sound && playing.Source == source && playing.Channel.IsPlaying)
          {
            return true;
          }
        }
        return false;
      }
    }

    public bool IsSoundChannelPlaying (string channel)
    {
      lock (_sync)
      {
        // Sounds that have ended are let go first, as the loader asks this before the player's
        // first Update.
        UpdateSounds ();
        foreach (PlayingSound playing in _playingSounds)
        {
          if (playing.ChannelName == channel && playing.Channel.IsPlaying)
          {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// The stopped effect's callback is queued and runs on the next Update.
    /// </summary>
    public void StopSound (string channel)
    {
      lock (_sync)
      {
        StopPlaying (p => p.ChannelName == channel);
      }
    }

    public void StopAllSounds ()
    {
      lock (_sync)
      {
        StopAllSoundsLocked ();
      }
    }

    private void StopAllSoundsLocked ()
    {
      StopPlaying (p => true);
    }

    /// <summary>
    /// Pauses every sound effect and ambient (e.g. behind a menu); PauseStartAllSounds resumes them.
    /// </summary>
    public void PauseStopAllSounds ()
    {
      lock (_sync)
      {
        // Musics are not touched here; PauseMusic pauses those.
        foreach (PlayingSound playing in _playingSounds)
        {
          playing.Paused = true;
          playing.Channel.Paused = true;
        }
        foreach (AmbientChannel ambient in _ambientChannels.Values)
        {
          ambient.Paused = true;
          ambient.Channel.Paused = true;
        }
      }
    }

    /// <summary>
    /// Only channels flagged Paused are resumed, so channels paused by other means stay as they
    /// are.
    /// </summary>
    public void PauseStartAllSounds ()
    {
      lock (_sync)
      {
        foreach (PlayingSound playing in _playingSounds)
        {
          if (playing.Paused)
          {
            playing.Paused = false;
            playing.Channel.Paused = false;
          }
        }
        foreach (AmbientChannel ambient in _ambientChannels.Values)
        {
          if (ambient.Paused)
          {
            ambient.Paused = false;
            ambient.Channel.Paused = false;
          }
        }
      }
    }

    /// <summary>
    /// Keeps the sound from playing from this source (any source when null); with clear, the ones
    /// already playing from it are stopped too. ClearPreventSounds lifts every block.
    /// </summary>
    public void PreventSoundPlaying (SoundFx sound, string source, bool clear)
    {
      if (sound == null)
      {
        return;
      }
      lock (_sync)
      {
        // Names are compared lower-cased, so blocks ignore letter case.
        string key = sound.Name.ToLowerInvariant ();
        if (!_preventedSounds.TryGetValue (key, out HashSet<string> sources))
        {
          sources = new HashSet<string> ();
          _preventedSounds [key] = sources;
        }
        // A null source blocks the effect from every source; otherwise the value is the sprite id
        // that IsPrevented checks.
        sources.Add (source ?? AnySource);

        if (clear)
        {
          // With a null source every playing copy stops; otherwise only copies whose sprite id
          // matches stop, and copies with no sprite keep playing.
          StopPlaying (p => p.Fx.Name.ToLowerInvariant () == key && (source == null || p.Source?.Id == source));
        }
      }
    }

    public void ClearPreventSounds ()
    {
      lock (_sync)
      {
        _preventedSounds.Clear ();
      }
    }

    /// <summary>
    /// For example, after the door effect is blocked for source npc3, it is refused from sprite
    /// npc3 but plays from any other sprite or from none. A block with a null source adds AnySource
    /// and refuses it everywhere.
    /// </summary>
    private bool IsPrevented (SoundFx sound, string sourceId)
    {
      if (_preventedSounds.TryGetValue (sound.Name.ToLowerInvariant (), out HashSet<string> sources))
      {
        return sources.Contains (AnySource) || (sourceId != null && sources.Contains (sourceId));
      }
      return false;
    }

    /// <summary>
    /// Re-applies the current volume settings to channels already playing. Ambients follow the
    /// sound volume here, not the music volume; musics use UpdateMusicVolume.
    /// </summary>
    public void UpdateSoundVolume ()
    {
      lock (_sync)
      {
        foreach (PlayingSound playing in _playingSounds)
        {
          playing.Channel.Volume = playing.Fx.MaxVolume * Component.MaxSoundVolume;
        }
        foreach (AmbientChannel ambient in _ambientChannels.Values)
        {
          ApplyAmbientVolume (ambient);
        }
      }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift the entries not yet visited. Each stopped
    /// effect's callback is queued, not run.
    /// </summary>
    private void StopPlaying (Predicate<PlayingSound> match)
    {
      for (int i = _playingSounds.Count - 1; i >= 0; i--)
      {
        PlayingSound playing = _playingSounds [i];
        if (match (playing))
        {
          Logger.Debug ("Sound {0} stopped on channel {1}", playing.Fx, playing.ChannelName ?? "-");
          playing.Channel.Stop ();
          _playingSounds.RemoveAt (i);
          Later (playing.Callback);
        }
      }
    }

    /// <summary>
    /// Removes effects whose channel no longer plays, including loops that have run out, and moves
    /// the others to their source sprite's current position.
    /// </summary>
    private void UpdateSounds ()
    {
      for (int i = _playingSounds.Count - 1; i >= 0; i--)
      {
        PlayingSound playing = _playingSounds [i];
        if (!playing.Channel.IsPlaying)
        {
          Logger.Debug ("Sound {0} ended on channel {1}", playing.Fx, playing.ChannelName ?? "-");
          _playingSounds.RemoveAt (i);
          Later (playing.Callback);
        }
        else if (playing.Source != null)
        {
          playing.Channel.Position3D = new Vector3 (playing.Source.X, playing.Source.Y, 0f);
        }
      }
    }

    private void UpdateListener ()
    {
      // With no camera, the listener keeps its last position.
      Camera camera = Camera.Get ();
      if (camera != null)
      {
        // Z is CameraHeight, so a sprite right under the camera is still CameraHeight away from
        // the listener.
        Listener3D.Position = new Vector3 (camera.X, camera.Y, Component.CameraHeight);
      }
    }

    #endregion

    #region musics

    /// <summary>
    /// Replaces whatever plays on the channel at once, without a fade and with its callback queued;
    /// the channel defaults to Music1 when the play names none. On any failure the callback is
    /// queued and the channel stays empty.
    /// </summary>
    public void Play (MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null)
    {
      lock (_sync)
      {
        if (!_initialized || musicPlay?.Music == null || !musicPlay.Music.IsExisting || !Component.PlayMusic)
        {
          Logger.Warn ("Music {0} cannot be played", musicPlay);
          Later (finishedCallback);
          return;
        }
        string channel = musicPlay.Channel ?? SoundMusicComponent.CHANNEL_MUSIC_1;
        StopMusicLocked (channel, 0, null);

        var music = new MusicChannel { Name = channel, Play = musicPlay, Callback = finishedCallback };
        if (!StartMusic (music, musicPlay))
        {
          Later (finishedCallback);
          return;
        }
        // With a fade-in the level starts at 0 and ramps to 1, reaching 0.5 after 1000 of 2000 ms;
        // with none, Start jumps straight to full.
        music.Fade.Level = fadeInTime > 0 ? 0f : 1f;
        music.Fade.Start (1f, fadeInTime);
        ApplyMusicVolume (music);
        _musicChannels [channel] = music;
        // Keeps the component's record of Music1 and Music2 in step; other channel names are not
        // recorded.
        SetPlayingMusic (channel, musicPlay);
        Logger.Info ("Music {0} playing on channel {1} (fade in {2} ms, loop {3})", musicPlay.Music.Name, channel, fadeInTime, musicPlay.Loop);
      }
    }

    /// <summary>
    /// Loads the parts of a music and starts the first one (the intro when there is one).
    /// </summary>
    private bool StartMusic (MusicChannel music, MusicPlay musicPlay)
    {
      Music track = musicPlay.Music;
      string folder = track.ForcedPath ?? SoundMusicComponent.FOLDER_MUSIC;
      if (track.Obfuscated)
      {
        Logger.Warn ("Music {0} is obfuscated; it is read as it is", track.Name);
      }
      try
      {
        // Streamed from disk rather than loaded whole.
        music.Main = CoreSystem.LoadStreamedSound (MediaPath (folder + "/" + track.FileMainName));
        music.Intro = track.HasIntro ? CoreSystem.LoadStreamedSound (MediaPath (folder + "/" + track.FileIntroName)) : null;
      }
      catch (Exception e)
      {
        Logger.Error (e, "Error while loading music {0}", track);
        // If the intro fails after the main part has loaded, the main part is released so nothing
        // stays open.
        music.Main?.Dispose ();
        music.Main = null;
        return false;
      }

      // Play is set only after both parts load, so a failed chained start leaves the previous play
      // in place for EndMusic.
      music.Play = musicPlay;
      if (music.Intro != null)
      {
        music.InIntro = true;
        // The intro plays once; UpdateMusics starts the main part when the intro ends.
        music.Channel = music.Intro.Play (true);
        music.Channel.LoopCount = 0;
      }
      else
      {
        music.InIntro = false;
        music.Channel = music.Main.Play (true);
        // -1 repeats without end; 0 plays once and lets the channel end.
        music.Channel.LoopCount = musicPlay.Loop ? -1 : 0;
      }
      ApplyMusicVolume (music);
      // Carries a paused play over to the newly started channel.
      music.Channel.Paused = musicPlay.Paused;
      return true;
    }

    public void ChainMusic (MusicPlay musicPlay, Action finishedCallback)
    {
      lock (_sync)
      {
        string channel = musicPlay?.Channel ?? SoundMusicComponent.CHANNEL_MUSIC_1;
        if (!_musicChannels.TryGetValue (channel, out MusicChannel music) || !music.IsActive)
        {
          // Nothing to wait for: it plays now (the lock is re-entrant).
          Play (musicPlay, 0, finishedCallback);
          return;
        }

        // The chained music starts when the current one reaches the end of its loop.
        music.ChainPlay = musicPlay;
        music.ChainCallback = finishedCallback;
        music.Chained = true;
        // In the main part, the loop count drops to 0 so the current pass is the last. During the
        // intro, UpdateMusics starts the main part with a count of 0 because Chained is set, so
        // the main part plays once before the chain.
        if (!music.InIntro && music.Channel != null)
        {
          music.Channel.LoopCount = 0;
        }
      }
    }

    /// <summary>
    /// The callback always runs once, on a later Update: after the fade, at once, or even when
    /// nothing plays on the channel.
    /// </summary>
    public void StopMusic (string channel, int fadeOutTime = 0, Action callback = null)
    {
      lock (_sync)
      {
        if (!StopMusicLocked (channel, fadeOutTime, callback))
        {
          Later (callback);
        }
      }
    }

    /// <summary>
    /// False if nothing plays on the channel.
    /// </summary>
    private bool StopMusicLocked (string channel, int fadeOutTime, Action callback)
    {
      if (channel == null || !_musicChannels.TryGetValue (channel, out MusicChannel music))
      {
        return false;
      }
      // Only a channel that is playing and not paused fades; otherwise the music ends at once.
      if (fadeOutTime > 0 && music.Channel != null && music.Channel.IsPlaying && !music.Channel.Paused)
      {
        Logger.Info ("Music {0} fading out on channel {1} ({2} ms)", music.Play.Music.Name, channel, fadeOutTime);
        music.Fade.Start (0f, fadeOutTime);
        music.Fade.StopWhenDone = true;
        music.Fade.DoneCallback += callback;
        return true;
      }
      EndMusic (music);
      Later (callback);
      return true;
    }

    /// <summary>
    /// Stops and releases both parts and removes the channel record. It queues the music's
    /// callback, the fade-out callbacks and, when a chain was waiting, the chain's callback as
    /// well.
    /// </summary>
    private void EndMusic (MusicChannel music)
    {
      Logger.Info ("Music {0} ended on channel {1}", music.Play.Music.Name, music.Name);
      music.Channel?.Stop ();
      music.Intro?.Dispose ();
      music.Main?.Dispose ();
      _musicChannels.Remove (music.Name);
      // Clears the component's record only if it still names this play.
      if (GetPlayingMusic (music.Name) == music.Play)
      {
        SetPlayingMusic (music.Name, null);
      }
      Later (music.Callback);
      Later (music.Fade.DoneCallback);
      if (music.Chained)
      {
        // The chained music never started: it ends with the one it waited for.
        Later (music.ChainCallback);
      }
    }

    /// <summary>
    /// Also marks the play as paused, so a main part that follows its intro, or a restart through
    /// StartMusic, starts paused too. A paused music that is stopped with a fade ends at once.
    /// </summary>
    public void PauseMusic (string channel)
    {
      lock (_sync)
      {
        if (channel != null && _musicChannels.TryGetValue (channel, out MusicChannel music) && music.Channel != null)
        {
          music.Channel.Paused = true;
          music.Play.Paused = true;
        }
      }
    }

    public void ResumeMusic (string channel)
    {
      lock (_sync)
      {
        if (channel != null && _musicChannels.TryGetValue (channel, out MusicChannel music) && music.Channel != null)
        {
          music.Channel.Paused = false;
          music.Play.Paused = false;
        }
      }
    }

    /// <summary>
    /// IsActive also counts the gap between intro and main part and a waiting chain, so this can be
    /// true while nothing is audible.
    /// </summary>
    public bool IsMusicChannelPlaying (string channel)
    {
      lock (_sync)
      {
        return channel != null && _musicChannels.TryGetValue (channel, out MusicChannel music) && music.IsActive;
      }
    }

    public void UpdateMusicVolume ()
    {
      lock (_sync)
      {
        foreach (MusicChannel music in _musicChannels.Values)
        {
          ApplyMusicVolume (music);
        }
      }
    }

    /// <summary>
    /// Product of the play's volume, the music setting and the fade level, for example 0.8 × 1.0 ×
    /// 0.5 = 0.4 halfway through a fade.
    /// </summary>
    private void ApplyMusicVolume (MusicChannel music)
    {
      if (music.Channel != null)
      {
        music.Channel.Volume = music.Play.Volume * Component.MaxMusicVolume * music.Fade.Level;
      }
    }

    /// <summary>
    /// For each channel: steps the fade and ends the music when a fade-out finishes, re-applies the
    /// volume, and for a channel that has stopped sounding takes one of three ways on. The values
    /// are copied because EndMusic removes entries from the dictionary.
    /// </summary>
    private void UpdateMusics (int elapsedMilliseconds)
    {
      foreach (MusicChannel music in new List<MusicChannel> (_musicChannels.Values))
      {
        if (music.Fade.Step (elapsedMilliseconds) && music.Fade.StopWhenDone)
        {
          EndMusic (music);
          continue;
        }
        ApplyMusicVolume (music);

        if (music.Channel == null || music.Channel.IsPlaying)
        {
          continue;
        }

        // A chain waits while an intro still has its main part to play, and takes over only after
        // that.
        if (music.Chained && !(music.InIntro && music.Main != null))
        {
          // The current music is over: the chained one takes the channel, at full volume.
          Action endedCallback = music.Callback;
          music.Intro?.Dispose ();
          music.Main?.Dispose ();
          music.Intro = null;
          music.Main = null;
          music.Callback = music.ChainCallback;
          music.Chained = false;
          music.ChainCallback = null;
          Later (endedCallback);
          // Sets the level straight to full, so no ramp from the previous music carries over.
          music.Fade.Start (1f, 0);
          // Reuses the same record, so the dictionary entry and channel name stay. If the chained
          // music fails to load, the record ends and queues the chain's callback.
          if (StartMusic (music, music.ChainPlay))
          {
            Logger.Info ("Music {0} chained on channel {1}", music.Play.Music.Name, music.Name);
            SetPlayingMusic (music.Name, music.ChainPlay);
          }
          else
          {
            EndMusic (music);
          }
        }
        else if (music.InIntro && music.Main != null)
        {
          music.InIntro = false;
          music.Channel = music.Main.Play (true);
          // A waiting chain makes the main part play once so the chain can follow; otherwise Loop
          // chooses between endless repeat and a single pass.
          music.Channel.LoopCount = music.Chained || !music.Play.Loop ? 0 : -1;
          ApplyMusicVolume (music);
          music.Channel.Paused = music.Play.Paused;
        }
        else
        {
          // A music without intro, or a main part that has played out with no chain waiting, is
          // over.
          EndMusic (music);
        }
      }
    }

    /// <summary>
    /// Only Music1 and Music2 are tracked by the component; any other name reads as nothing
    /// playing.
    /// </summary>
    private static MusicPlay GetPlayingMusic (string channel)
    {
      if (channel == SoundMusicComponent.CHANNEL_MUSIC_1)
      {
        return Component.PlayingMusicChannel1;
      }
      if (channel == SoundMusicComponent.CHANNEL_MUSIC_2)
      {
        return Component.PlayingMusicChannel2;
      }
      return null;
    }

    private static void SetPlayingMusic (string channel, MusicPlay musicPlay)
    {
      if (channel == SoundMusicComponent.CHANNEL_MUSIC_1)
      {
        Component.PlayingMusicChannel1 = musicPlay;
      }
      else if (channel == SoundMusicComponent.CHANNEL_MUSIC_2)
      {
        Component.PlayingMusicChannel2 = musicPlay;
      }
    }

    #endregion

    #region ambients

    /// <summary>
    /// Replaces the ambient on the channel without a fade, using Ambient1 when the play names none.
    /// A failure queues the callback and leaves the channel empty.
    /// </summary>
    public void Play (AmbientPlay ambient, Action finishedCallback)
    {
      lock (_sync)
      {
        if (!_initialized || ambient?.Ambient == null || !ambient.Ambient.IsExisting || !Component.PlayAmbients)
        {
          Logger.Warn ("Ambient {0} cannot be played", ambient?.Ambient);
          Later (finishedCallback);
          return;
        }
        string channel = ambient.Channel ?? SoundMusicComponent.CHANNEL_AMBIENT_1;
        StopAmbientLocked (channel, 0);

        Sound sound;
        try
        {
          sound = CoreSystem.LoadStreamedSound (MediaPath (ambient.Ambient.Path));
        }
        catch (Exception e)
        {
          Logger.Error (e, "Error while loading ambient {0}", ambient.Ambient);
          Later (finishedCallback);
          return;
        }

        var playing = new AmbientChannel { Play = ambient, Sound = sound, Callback = finishedCallback };
        playing.Channel = sound.Play (true);
        // Loop count taken from the ambient play and passed to the engine as is.
        playing.Channel.LoopCount = ambient.Loop;
        // 3D only with a source and a positive outer radius; otherwise the ambient is heard flat
        // at its volume.
        if (ambient.Source != null && ambient.MaxRadius > 0)
        {
          playing.Channel.Mode3D = true;
          playing.Channel.MinDistance3D = ambient.MinRadius;
          playing.Channel.MaxDistance3D = ambient.MaxRadius;
          playing.Channel.Position3D = new Vector3 (ambient.Source.X, ambient.Source.Y, 0f);
        }
        ApplyAmbientVolume (playing);
        playing.Channel.Paused = false;
        _ambientChannels [channel] = playing;
        SetPlayingAmbient (channel, ambient);
        Logger.Info ("Ambient {0} playing on channel {1}", ambient.Ambient.Name, channel);
      }
    }

    /// <summary>
    /// Takes no callback; the one given to Play is queued when the ambient ends, after any fade.
    /// </summary>
    public void Stop (AmbientPlay ambientPlay, bool fadeout = true)
    {
      if (ambientPlay == null)
      {
        return;
      }
      lock (_sync)
      {
        string channel = ambientPlay.Channel ?? SoundMusicComponent.CHANNEL_AMBIENT_1;
        StopAmbientLocked (channel, fadeout ? SoundMusicComponent.DEFAULT_FADE_OUT : 0);
      }
    }

    private void StopAmbientLocked (string channel, int fadeOutTime)
    {
      if (!_ambientChannels.TryGetValue (channel, out AmbientChannel ambient))
      {
        return;
      }
      // A paused or ended channel ends at once instead of fading.
      if (fadeOutTime > 0 && ambient.Channel.IsPlaying && !ambient.Channel.Paused)
      {
        ambient.Fade.Start (0f, fadeOutTime);
        ambient.Fade.StopWhenDone = true;
        return;
      }
      EndAmbient (channel, ambient);
    }

    private void EndAmbient (string channel, AmbientChannel ambient)
    {
      Logger.Info ("Ambient {0} ended on channel {1}", ambient.Play.Ambient.Name, channel);
      ambient.Channel.Stop ();
      ambient.Sound.Dispose ();
      _ambientChannels.Remove (channel);
      // Clears the component's record only if it still names this play.
      if (channel == SoundMusicComponent.CHANNEL_AMBIENT_1 && Component.PlayingAmbientChannel1 == ambient.Play)
      {
        Component.PlayingAmbientChannel1 = null;
      }
      else if (channel == SoundMusicComponent.CHANNEL_AMBIENT_2 && Component.PlayingAmbientChannel2 == ambient.Play)
      {
        Component.PlayingAmbientChannel2 = null;
      }
      Later (ambient.Callback);
    }

    private static void SetPlayingAmbient (string channel, AmbientPlay ambient)
    {
      if (channel == SoundMusicComponent.CHANNEL_AMBIENT_1)
      {
        Component.PlayingAmbientChannel1 = ambient;
      }
      else if (channel == SoundMusicComponent.CHANNEL_AMBIENT_2)
      {
        Component.PlayingAmbientChannel2 = ambient;
      }
    }

    /// <summary>
    /// Uses the sound volume setting, not the music one, times the fade level.
    /// </summary>
    private void ApplyAmbientVolume (AmbientChannel ambient)
    {
      ambient.Channel.Volume = ambient.Play.MaxVolume * Component.MaxSoundVolume * ambient.Fade.Level;
    }

    private void UpdateAmbients (int elapsedMilliseconds)
    {
      foreach (KeyValuePair<string, AmbientChannel> entry in new List<KeyValuePair<string, AmbientChannel>> (_ambientChannels))
      {
        AmbientChannel ambient = entry.Value;
        // Ends on a finished fade-out, or when the channel stopped by itself, such as after its
        // loop count ran out. The entries are copied because EndAmbient removes them.
        if ((ambient.Fade.Step (elapsedMilliseconds) && ambient.Fade.StopWhenDone) || !ambient.Channel.IsPlaying)
        {
          EndAmbient (entry.Key, ambient);
          continue;
        }
        ApplyAmbientVolume (ambient);
        // Follows a moving source every frame.
        if (ambient.Channel.Mode3D && ambient.Play.Source != null)
        {
          ambient.Channel.Position3D = new Vector3 (ambient.Play.Source.X, ambient.Play.Source.Y, 0f);
        }
      }
    }

    #endregion

    /// <summary>
    /// Queues instead of calling, so callbacks never run while _sync is held or while a list is
    /// being walked; null is ignored. The lock is re-entrant for callers that already hold it.
    /// </summary>
    private void Later (Action callback)
    {
      if (callback != null)
      {
        lock (_sync)
        {
          _pendingCallbacks.Add (callback);
        }
      }
    }

    /// <summary>
    /// Takes the queue under the lock and runs the copy outside it. A callback that plays or stops
    /// sounds therefore queues into the emptied list, and those callbacks wait for the next run. An
    /// exception is logged and the remaining callbacks still run.
    /// </summary>
    private void RunPendingCallbacks ()
    {
      List<Action> callbacks;
      lock (_sync)
      {
        if (_pendingCallbacks.Count == 0)
        {
          return;
        }
        callbacks = new List<Action> (_pendingCallbacks);
        _pendingCallbacks.Clear ();
      }
      foreach (Action callback in callbacks)
      {
        try
        {
          callback ();
        }
        catch (Exception e)
        {
          Logger.Error (e, "Error in a sound callback");
        }
      }
    }
  }
}
