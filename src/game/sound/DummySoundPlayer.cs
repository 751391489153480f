/*
 * Silent ISoundPlayer used when sound is disabled or the real player fails to start. It plays
 * nothing and reports nothing as playing. It still schedules any finished or stop callback on
 * TimerComponent after a fixed delay, so code that waits on those callbacks keeps moving.
 */
using System;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.sound
{
  public class DummySoundPlayer : ISoundPlayer
  {
    /// <summary>
    /// Reports success, so when DISABLED selects this player the component's Initialize keeps it.
    /// </summary>
    public bool Initialize()
    {
      return true;
    }

    public void Update(GameTime gameTime)
    {}

    public void Reset()
    {
    }

    public void StopAll(bool fadeOut)
    {
      // no content
    }

    public void LoadSounds(System.Collections.Generic.ICollection<string> ids)
    {
      // no content
    }

    /// <summary>
    /// Sound effects call back after a delay of 500; with no callback, nothing is scheduled.
    /// </summary>
    public void Play(SoundFx sound, Sprite sourceSprite = null, string channel = null, int loopCount = 0, Action finishedCallback = null)
    {
      if(finishedCallback != null)
      {
        TimerComponent.Instance.AddTimedCallback (500, finishedCallback);
      }
    }

    public void Stop(SoundFx sound, Sprite source)
    {
      // no content
    }

    public void Stop(Sprite source)
    {
      // no content
    }

    public void Pause(Sprite source)
    {}

    /// <summary>
    /// Returns false, as the other query methods do, so callers always see an idle player.
    /// </summary>
    public bool IsSoundPlayingForSprite (SoundFx sound, Sprite source)
    {
      return false;
    }

    public bool IsSoundChannelPlaying (string channel)
    {
      return false;
    }

    public void StopSound(string channel)
    {}

    public void StopAllSounds ()
    {}

    public void PauseStopAllSounds ()
    {}

    public void PauseStartAllSounds ()
    {}

    public void PreventSoundPlaying (SoundFx sound, string source, bool clear)
    {}

    public void ClearPreventSounds ()
    {}

    public void ClearUnusedSounds ()
    {}

    public void UpdateSoundVolume()
    {}


    /// <summary>
    /// Music start and chain call back after 2000, while music stop and ambient start use 100.
    /// </summary>
    public void Play(MusicPlay musicPlay, int fadeInTime = 0, Action finishedCallback = null)
    {
      if(finishedCallback != null)
      {
        TimerComponent.Instance.AddTimedCallback (2000, finishedCallback);
      }
    }

    public void ChainMusic (MusicPlay musicPlay, Action finishedCallback)
    {
      if(finishedCallback != null)
      {
        TimerComponent.Instance.AddTimedCallback (2000, finishedCallback);
      }
    }

    public void StopMusic (string channel, int fadeOutTime = 0, Action callback = null)
    {
      if(callback != null)
      {
        TimerComponent.Instance.AddTimedCallback (100, callback);
      }
    }

    public void PauseMusic (string channel)
    { }

    public void ResumeMusic (string channel)
    {}

    public bool IsMusicChannelPlaying (string channel)
    {
      return false;
    }

    public void UpdateMusicVolume()
    {}


    public void Play(AmbientPlay ambient, Action finishedCallback)
    {
      if(finishedCallback != null)
      {
        TimerComponent.Instance.AddTimedCallback (100, finishedCallback);
      }
    }

    /// <summary>
    /// Ambient stop takes no callback, so nothing is scheduled.
    /// </summary>
    public void Stop(AmbientPlay ambientPlay, bool fadeout = true)
    {}

  }
}
