/*
 * Singleton front end for sound effects, music and ambient tracks. Initialize picks the backing
 * ISoundPlayer, falling back to DummySoundPlayer when DISABLED is set or the real player fails to
 * start, and then loads the volume settings. LoadContent runs the XML parser, which registers each
 * entry through Put into lowercase-keyed dictionaries that GetSound, GetMusic and GetAmbient read.
 * Playback calls go to the chosen player, while the channel slots, flags and camera height are
 * only stored here for other code.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using game.setting;
using game.sprite;
using game.xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace game.sound
{
    public class SoundMusicComponent : MonogameComponent, ISoundPlayer
    {
        /// <summary>
        /// Must be set before Initialize to take effect, because the player is chosen only once.
        /// </summary>
        public static bool DISABLED = false;
        private static readonly Logger Logger = LogManager.GetLogger (typeof (SoundMusicComponent));
        /// <summary>
        /// Format string filled with SettingsGlobal.ContentDirectory; the sound, music and ambient
        /// names below are subfolders of it.
        /// </summary>
        public static readonly string FOLDER_MEDIA         = "{0}/media";
        public static readonly string FOLDER_SOUND         = "sound";
        public static readonly string FOLDER_MUSIC         = "music";
        public static readonly string FOLDER_AMBIENT       = "ambient";
        
        public static readonly int    DEFAULT_FADE_OUT = 1000;
        public static readonly int    DEFAULT_FADE_IN = 1000;

        public static readonly int    CAMERA_HEIGHT_POSITION = 150;

        public static readonly int    TIMER_PRECISION = 1;// ms
        public static readonly string CHANNEL_AMBIENT_1 = "Ambient1";
        public static readonly string CHANNEL_AMBIENT_2 = "Ambient2";
        public static readonly string CHANNEL_MUSIC_1 = "Music1";
        public static readonly string CHANNEL_MUSIC_2 = "Music2";

        /// <summary>
        /// Created on first access through Lazy, which is thread-safe by default, and the
        /// constructor is private, so this is the only instance.
        /// </summary>
        public static SoundMusicComponent Instance => Lazy.Value;

        private bool _initialized;

        private ISoundPlayer _soundPlayer;


        private bool _playAmbients;
        private AmbientPlay _playingAmbientChannel1;
        private AmbientPlay _playingAmbientChannel2;


        private bool _playSounds;

        private bool _playMusic;
        private MusicPlay _playingMusicChannel1;
        private MusicPlay _playingMusicChannel2;



        private static readonly Lazy<SoundMusicComponent> Lazy = new Lazy<SoundMusicComponent> (() => new SoundMusicComponent ());
        private SoundMusicComponent ()
        {

          PlayAmbients = true;
          PlayMusic = true;
          PlaySounds = true;

        }

        /// <summary>
        /// A repeated call only runs base.Initialize and logs; the player is chosen once.
        /// </summary>
        public override void Initialize ()
        {
          base.Initialize();

          if (_initialized)
          {
            Logger.Info ("Sound player already initialized");
            return;
          }

          Logger.Info ("Initializing Sound Player...");

          if (_soundPlayer == null)
          {
            if (DISABLED)
            {
              _soundPlayer = new DummySoundPlayer ();
            }
            else
            {
              _soundPlayer = new FMODPlayer ();
            }
          }

          if (_soundPlayer != null)
          {
            // If the real player's Initialize returns false, it is swapped for a DummySoundPlayer,
            // so later calls still reach a player and callbacks still fire.
            if(_soundPlayer.Initialize ())
            {
              Logger.Info ("Initialized Sound Player of type : {0}", _soundPlayer.GetType ());
            }
            else
            {
              Logger.Warn ("Failed to initialize Sound Player of type : {0}", _soundPlayer.GetType ());
              _soundPlayer = new DummySoundPlayer ();
            }
          }

          // Settings hold volumes from 0 to 100, so 80 becomes 0.8. Because this runs after the
          // player is set, the setters push the new volume to it.
          if(SettingsManager.Instance != null)
          {
            MaxSoundVolume = SettingsManager.Instance.SoundVolume/100.0f;
            MaxMusicVolume = SettingsManager.Instance.MusicVolume/100.0f;
          }

          _initialized = true;
          
        }

        /// <summary>
        /// Called through an ISoundPlayer reference, Initialize only returns false; the component's
        /// own setup runs through the override above.
        /// </summary>
        bool ISoundPlayer.Initialize ()
        {
          return false;
        }

        public void LoadContent (ContentManager contentManager)
        {
            Logger.Info("Loading sounds content ...");
            // The parser fills the dictionaries by calling Put on Instance rather than on this
            // object directly; the two are the same because the class is a singleton.
            SoundMusicParser parser = new SoundMusicParser();
            parser.Parse();

            Logger.Info ("Loading sounds content ...");
        }

        // parser put method
        protected internal void Put(string name, object sound)
        {
            if(sound != null)
            {
                if (sound is SoundFx fx)
                {
                    _sounds [name] = fx;
                }
                else if (sound is Music m)
                {
                    _musics [name] = m;
                }
                else if (sound is Ambient ambient)
                {
                    _ambients [name] = ambient;
                }
            }
        }

		    public override void Update(GameTime gameTime)
		    {
            base.Update (gameTime);

		        // Each frame the player receives the GameTime; before Initialize there is no
		        // player and nothing is forwarded.
		        if (_soundPlayer != null)
		        {
		            _soundPlayer.Update(gameTime);
		        }
        }


    public override void Reset ()
    {
        // Before Initialize there is no player, so Reset and the other sound methods return
        // without effect and the queries return false.
        if (_soundPlayer == null)
            return;

      _soundPlayer.Reset ();
    }

    public void StopAll (bool fadeOut)
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.StopAll (fadeOut);
    }


    #region Sounds

    private readonly Dictionary<string, SoundFx> _sounds = new Dictionary<string,SoundFx>();
    private float _maxSoundVolume = .9f;


    /// <summary>
    /// Lookup ignores case because the id is lowercased to match the keys: GetSound("Mine Beep")
    /// reads "mine beep". A null or unknown id gives null.
    /// </summary>
    public SoundFx GetSound(string id)
    {
      SoundFx sound = null;
      if (id != null)
      {
        _sounds.TryGetValue(id.ToLowerInvariant(), out sound);
      }
      return sound;
    }

    /// <summary>
    /// The params overload lets callers write LoadSounds("a", "b"); an array is also an
    /// ICollection, so both overloads pass the same kind of value on.
    /// </summary>
    public void LoadSounds (params string[] ids)
    {
      if (_soundPlayer != null)
        _soundPlayer.LoadSounds (ids);
    }

    public void LoadSounds (ICollection<string> ids)
    {
      if (_soundPlayer != null)
        _soundPlayer.LoadSounds(ids);
    }

    /// <summary>
    /// No checks are made on the sound here. It goes to the player as given, together with the
    /// optional source sprite, channel, loop count and callback.
    /// </summary>
    public void Play (SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null)
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.Play (sound, sourceSprite, channel, loopCount, finishedCallback);
    }

    public void Stop (SoundFx sound, Sprite source)
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.Stop (sound, source);
    }

    public void Stop (Sprite source)
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.Stop (source);
    }

    public void Pause (Sprite source)
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.Pause (source);
    }

    public bool IsSoundPlayingForSprite (SoundFx sound, Sprite source)
    {
      if (_soundPlayer == null)
        return false;

      return _soundPlayer.IsSoundPlayingForSprite (sound, source);
    }

    public bool IsSoundChannelPlaying (string channel)
    {
      if (_soundPlayer == null)
        return false;

      return _soundPlayer.IsSoundChannelPlaying (channel);
    }

    public void StopSound(string channel)
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.StopSound(channel);
    }

    public void StopAllSounds ()
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.StopAllSounds ();
    }

    public void PauseStopAllSounds ()
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.PauseStopAllSounds();
    }

    public void PauseStartAllSounds ()
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.PauseStartAllSounds ();
    }

    public void PreventSoundPlaying (SoundFx sound, string source, bool clear)
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.PreventSoundPlaying (sound, source, clear);
    }

    public void ClearPreventSounds ()
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.ClearPreventSounds ();
    }

    public void ClearUnusedSounds()
    {
      if (_soundPlayer == null)
        return;

      _soundPlayer.ClearUnusedSounds ();
    }


    #endregion


    #region Sounds parameters

    /// <summary>
    /// Stored flag, set to true by the constructor like PlayMusic and PlayAmbients; the forwarding
    /// methods in this class do not read any of the three.
    /// </summary>
    public bool PlaySounds
    {
      get { return _playSounds; }
      set { _playSounds = value; }
    }


    #endregion

    #region Music


    private readonly Dictionary<string, Music> _musics = new Dictionary<string,Music>();
    private float _maxMusicVolume = 0.7f;
    
    /// <summary>
    /// Same lowercase lookup as GetSound: GetMusic("Elevator Loop 01") finds the key "elevator loop
    /// 01".
    /// </summary>
    public Music GetMusic(string id)
    {
      Music music = null;
      if (id != null)
      {
        _musics.TryGetValue(id.ToLowerInvariant(), out music);
      }
      return music;
    }

    /// <summary>
    /// Unlike the sound methods, the music and ambient methods do not check for a missing player,
    /// so Initialize must run first.
    /// </summary>
    public void Play(MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null)
    {
      _soundPlayer.Play (musicPlay, fadeInTime, finishedCallback);
    }

    public void ChainMusic(MusicPlay musicPlay, Action finishedCallback)
    {
        _soundPlayer.ChainMusic(musicPlay, finishedCallback);
    }

    public void StopMusic(string channel, int fadeOutTime = 0, Action callback = null)
    {
        _soundPlayer.StopMusic(channel, fadeOutTime, callback);
    }

    public void PauseMusic(string channel)
    {
      _soundPlayer.PauseMusic(channel);
    }
    public void ResumeMusic (string channel)
    {
      _soundPlayer.ResumeMusic (channel);
    }

    public bool IsMusicChannelPlaying (string channel)
    {
      return _soundPlayer.IsMusicChannelPlaying (channel);
    }

    public bool PlayMusic
    {
      get { return _playMusic; }
      set { _playMusic = value; }
    }

    /// <summary>
    /// Channel slots are plain storage; this class does not update them when it plays or stops
    /// music.
    /// </summary>
    public MusicPlay PlayingMusicChannel1
    {
      get { return _playingMusicChannel1; }
      set { _playingMusicChannel1 = value; }
    }

    public MusicPlay PlayingMusicChannel2
    {
      get { return _playingMusicChannel2; }
      set { _playingMusicChannel2 = value; }
    }

    #endregion


    #region Ambient sounds

    private readonly Dictionary<string, Ambient> _ambients = new Dictionary<string,Ambient>();
    /// <summary>
    /// Defaults to CAMERA_HEIGHT_POSITION (150) and is only stored here.
    /// </summary>
    private int _cameraHeight = CAMERA_HEIGHT_POSITION;


    public Ambient GetAmbient(string id)
    {
      Ambient ambient = null;
      if (id != null)
      {
        _ambients.TryGetValue(id.ToLowerInvariant(), out ambient);
      }
      return ambient;
    }


    public void Play(AmbientPlay ambient, Action finishedCallback)
    {
      _soundPlayer.Play (ambient, finishedCallback);
    }

    public void Stop(AmbientPlay ambientPlay, bool fadeout = true)
    {
      _soundPlayer.Stop (ambientPlay, fadeout);
    }

    public bool PlayAmbients
    {
      get { return _playAmbients; }
      set { _playAmbients = value; }
    }

    public AmbientPlay PlayingAmbientChannel1
    {
      get { return _playingAmbientChannel1; }
      set { _playingAmbientChannel1 = value; }
    }

    public AmbientPlay PlayingAmbientChannel2
    {
      get { return _playingAmbientChannel2; }
      set { _playingAmbientChannel2 = value; }
    }

    public int CameraHeight
    {
      get { return _cameraHeight; }
      set { _cameraHeight = value; }
    }


    #endregion

    /// <summary>
    /// Setting the same value does nothing. A new value is stored and then pushed to the player
    /// through UpdateMusicVolume. The default is 0.7.
    /// </summary>
    public float MaxMusicVolume
    {
      get { return _maxMusicVolume; }
      set
      {
        if (_maxMusicVolume == value)
          return;

        _maxMusicVolume = value;
        UpdateMusicVolume();
      }
    }

    public void UpdateMusicVolume()
    {
      if (_soundPlayer != null)
        _soundPlayer.UpdateMusicVolume();
    }


    /// <summary>
    /// Same pattern as MaxMusicVolume, with a default of 0.9, notifying the player through
    /// UpdateSoundVolume.
    /// </summary>
    public float MaxSoundVolume
  	{
      get { return _maxSoundVolume; }
  	  set
  	  {
  		  if (_maxSoundVolume == value)
  			  return;

  		  _maxSoundVolume = value;
  		  UpdateSoundVolume();
  	  }
  	}


    public void UpdateSoundVolume()
    {
      if (_soundPlayer != null)
        _soundPlayer.UpdateSoundVolume();
    }

    /// <summary>
    /// Exposes the chosen player, which is null until Initialize has run.
    /// </summary>
    public ISoundPlayer SoundPlayer { get { return _soundPlayer; } }
  }
}
