/*
 * Manual checks that drive SoundMusicComponent through its public calls after content is loaded.
 * They look up entries by mixed-case names, relying on the lowercase keys. They use TimerComponent
 * delays to stop or chain music while it plays.
 */
using game.logger;
using game.sprite;
using game.constants;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.sound
{
  public class SoundTests
  {
    private static readonly Logger Logger = LogManager.GetLogger (typeof (SoundTests));
    public static void Test3Dsound ()
    {
      // Only looks the sound up; nothing is played.
      SoundFx fx = SoundMusicComponent.Instance.GetSound("mine beep");

    }

    public static void TestSimpleMusicPlay (bool fadeIn = false)
    {
      Logger.Info ("START");
      // Returns null if the descriptor has no such music; the MusicPlay is still built and played.
      Music music = SoundMusicComponent.Instance.GetMusic ("Elevator Loop 01");
      MusicPlay musicPlay = new MusicPlay
      {
        Music = music,
        Channel = SoundMusicComponent.CHANNEL_MUSIC_1,
        Loop = false,
        Volume = 0.3f,
        Paused = false
      };

      SoundMusicComponent.Instance.Play (musicPlay, fadeIn ? 5000 : 0, () =>
      {
        Logger.Debug ("finishing");
      });
    }

    public static void TestSimpleMusicStop (bool fadeout = false)
    {
      Logger.Info ("START");
      Music music = SoundMusicComponent.Instance.GetMusic ("Malone");
      MusicPlay musicPlay = new MusicPlay
      {
        Music = music,
        Channel = SoundMusicComponent.CHANNEL_MUSIC_1,
        Loop = true,
        Volume = 1.0f,
        Paused = false
      };

      // Starts with the default fade-in. After 5000 the channel is stopped, with a 3000 fade when
      // fadeout is true and at once otherwise.
      SoundMusicComponent.Instance.Play (musicPlay, SoundMusicComponent.DEFAULT_FADE_IN, () =>
      {
        Logger.Debug ("Playing callback");
      });
      TimerComponent.Instance.AddTimedCallback (5000, () =>
      {
        Logger.Debug("Requesting stop now");
        SoundMusicComponent.Instance.StopMusic(SoundMusicComponent.CHANNEL_MUSIC_1, fadeout ? 3000 : 0, () =>
        {
          Logger.Debug ("Stopped callback");
        });
      });
    }

    public static void TestChainMusic()
    {
      Logger.Info ("START");
      Music music = SoundMusicComponent.Instance.GetMusic ("Elevator Loop 01");
      MusicPlay musicPlay = new MusicPlay
      {
        Music = music,
        Channel = SoundMusicComponent.CHANNEL_MUSIC_1,
        Loop = true,
        Volume = 1.0f,
        Paused = false
      };

      SoundMusicComponent.Instance.Play(musicPlay, 0, () =>
      {
        Logger.Debug("finishing first call");
      });
      // After 15000 the same MusicPlay object is switched to the second track and passed to
      // ChainMusic, so the first request's Music field is replaced as well.
      TimerComponent.Instance.AddTimedCallback(15000, () =>
      {
        Logger.Debug("requesting chain");
        musicPlay.Music = SoundMusicComponent.Instance.GetMusic("Elevator Loop 02");
        SoundMusicComponent.Instance.ChainMusic(musicPlay, () =>
        {
          Logger.Debug("finishing first call");
        });
      });

    }

    public static void Test()
    {


    }
  }
}
