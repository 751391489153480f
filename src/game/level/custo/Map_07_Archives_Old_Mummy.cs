/*
 * Each Update, while mine01 is enabled and on and the "cart" actor has queued move vectors, tests
 * the cart's zones against the mine's detect zones and forces an explosion on contact. Both actors
 * are looked up once at init.
 */
using System.Collections.Generic;
using game.actor;
using game.actor.mine;
using game.component;
using game.logger;
using Microsoft.Xna.Framework;

namespace game.level.custo
{
  public class Map_07_Archives_Old_Mummy : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_07_Archives_Old_Mummy));
    private MineStatic _mine;
    private readonly List<string> _ids = new List<string>()
    {
      "ladder01",
      "ladder02",
      "cart01",
      "cart02"
    };
    private Actor _cart;

    public Map_07_Archives_Old_Mummy()
    {
    }

    public override void InitCustomMap()
    {
      this._mine = (MineStatic) InteractivesComponent.Instance.GetInteractiveObject("mine01").Actor;
      this._cart = InteractivesComponent.Instance.GetInteractiveObject("cart").Actor;
      base.InitCustomMap();
    }

    public override void Update(int elapsedMilliseconds)
    {
      if (this._mine != null && this._mine.Enabled && this._mine.On && this._cart.MoveVectors.Count > 0)
      {
        // In debug mode the detect zones are outlined in magenta, but only while the cart is
        // moving.
        if (Game.DrawDebug)
          this._mine.ZonesDetect.VisualDebug(0, 0, true, Color.Magenta);
        // Offsets of 0, 0 use the zones at their current positions.
        if (game.zone.Zones.IsZonesColliding(this._cart.Zones, 0, 0, this._mine.ZonesDetect))
          this._mine.ForceExplode();
      }
      base.Update(elapsedMilliseconds);
    }
  }
}
