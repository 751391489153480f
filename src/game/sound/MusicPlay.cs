/*
 * Request record for playing a Music on a named channel, with volume, loop and pause state.
 */
using System;

namespace game.sound
{
  public class MusicPlay
  {
    public Music Music;
    public string Channel;
    public float Volume;
    public bool Loop;
    public bool Paused;


    public override string ToString ()
    {
      return string.Format ("Music : {0}   -   channel : {1}   -   volume : {2}   -   loop : {3}", Music, Channel, Volume, Loop);
    }

    /// <summary>
    /// Two requests are equal when their music names and channels match. A null Music on either
    /// side makes the comparison throw, which returns false. Objects that are not MusicPlay fall
    /// back to reference equality.
    /// </summary>
    public override bool Equals (object obj)
    {
      if (obj is MusicPlay)
      {
        try
        {
          return ((MusicPlay) obj).Music.Name == Music.Name && ((MusicPlay) obj).Channel == Channel;
        }
        catch (Exception)
        {
          return false;
        }
      }
      return base.Equals (obj);
    }
  }

}
