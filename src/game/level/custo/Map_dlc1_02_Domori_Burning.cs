/*
 * Reflection map whose ExtraPredicate excludes the being with id "snake"; it also gives the hero
 * three damage sound names when a hero is found.
 */
using System;
using game.actor;
using game.component;

namespace game.level.custo
{
  public class Map_dlc1_02_Domori_Burning : ReflectionMap
  {
    public override void InitCustomMap()
    {
      // Set before base.InitCustomMap so that the base setup can see the predicate.
      this.ExtraPredicate = new Func<Being, bool>(being => "snake" != being.Id);
      Hero hero = InteractivesComponent.Instance.GetHero(true);
      if (hero != null)
        hero.DamageSounds = new string[3]
        {
          "Domori injure 01",
          "Domori injure 02",
          "Domori injure 03"
        };
      base.InitCustomMap();
    }
  }
}
