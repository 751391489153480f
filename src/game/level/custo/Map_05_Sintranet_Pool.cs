/*
 * Caches the hero once it can be found, then on every Update makes it solid again whenever its
 * Solid value differs from SolidTrue.
 */
using game.actor;
using game.component;
using game.interactive;

namespace game.level.custo
{
  public class Map_05_Sintranet_Pool : CustomMap
  {
    private Hero _hero;

    public override void Update(int elapsedMilliseconds)
    {
      if (this._hero == null)
        this._hero = InteractivesComponent.Instance.GetHero(false);
      if (this._hero != null && this._hero.InteractiveObject.Solid != InteractiveObject.SolidTrue)
        this._hero.InteractiveObject.SetSolid(true);
      base.Update(elapsedMilliseconds);
    }
  }
}
