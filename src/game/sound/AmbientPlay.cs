/*
 * Plain request record that ties an Ambient to a source actor, a channel name, volume, radius and
 * loop settings; ToString needs Ambient to be set.
 */
using game.actor;
using game.sprite;

namespace game.sound
{
  public class AmbientPlay
  {
    public Ambient Ambient;
    public Actor Source;

    public string Channel;

    public float MaxVolume;
    public int MaxRadius;
    public int MinRadius;
    public int Loop;

    public override string ToString ()
    {
      return Ambient.ToString ();
    }

  }
}
