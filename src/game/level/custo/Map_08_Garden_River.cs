/*
 * Lowers the maximum volume of the "Flies noise" sound to 0.2 while this map is active and sets it
 * to 1 on exit. Both steps are skipped when the sound is not found.
 */
using game.logger;
using game.sound;

namespace game.level.custo
{
  public class Map_08_Garden_River : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_08_Garden_River));

    public override void InitCustomMap()
    {
      SoundFx sound = SoundMusicComponent.Instance.GetSound("Flies noise");
      if (sound != null)
        sound.MaxVolume = 0.2f;
      base.InitCustomMap();
    }

    public override void ExitCustomMap()
    {
      SoundFx sound = SoundMusicComponent.Instance.GetSound("Flies noise");
      if (sound != null)
        sound.MaxVolume = 1f;
      // sound?.MaxVolume logs null when the sound was not found.
      Logger.Info("Flies noise maximum volume back to {0}", sound?.MaxVolume);
      base.ExitCustomMap();
    }
  }
}
