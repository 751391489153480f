/*
 * Lets moving ladders and carts set off mines on this map. Init collects the actors of the four
 * listed ids and the first Spider actor, and the PLANT_MINES action has that spider plant the
 * static mines mine01 and mine02. Each Update walks the spider's Mines list: every listed actor
 * with queued move vectors is tested against each switched-on, enabled mine's detect zones, and a
 * mine that collides is exploded at once.
 */
using System.Collections.Generic;
using System.Linq;
using game.actor;
using game.actor.mine;
using game.actor.spider;
using game.component;
using game.interaction.action.advanced;
using game.interactive;
using game.logger;

namespace game.level.custo
{
  public class Map_07_Archives_Old_Library : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_07_Archives_Old_Library));
    private Spider _spider;
    /// <summary>
    /// Ids of the actors whose movement can trigger mines; their actors are stored in _movingActors
    /// in this order.
    /// </summary>
    private readonly List<string> _ids = new List<string>()
    {
      "ladder01",
      "ladder02",
      "cart01",
      "cart02"
    };
    private readonly List<Actor> _movingActors = new List<Actor>();
    private readonly List<Actor> _intersectingActors = new List<Actor>();

    public Map_07_Archives_Old_Library()
    {
      this.CustomActions["PLANT_MINES"] = (a, actor) =>
      {
        // Children are resolved only when a spider was found.
        if (this._spider != null)
        {
          // Mines are picked from all interactive objects by actor type and the two listed ids.
          InteractivesComponent.Instance.InteractiveObjects.Select(o => o.Actor).OfType<MineStatic>().Where(mine => "mine01" == mine.Id || "mine02" == mine.Id).ToList().ForEach(mineStatic => this._spider.PlantMine(mineStatic));
          a.ResolveChildActions(actor);
        }
      };
    }

    public override void InitCustomMap()
    {
      this._ids.ForEach(id => this._movingActors.Add(InteractivesComponent.Instance.GetInteractiveObject(id).Actor));
      Actor spider = InteractivesComponent.Instance.InteractiveObjects.Select(o => o.Actor).First(actor => actor is Spider);
      if (spider != null)
        this._spider = (Spider) spider;
      base.InitCustomMap();
    }

    public override void Update(int elapsedMilliseconds)
    {
      List<MineStatic> mines = this._spider.Mines;
      // With no planted mines the per-actor checks are skipped entirely.
      if (mines.Count > 0)
      {
        for (int moverIndex = 0; moverIndex < this._movingActors.Count; ++moverIndex)
        {
          Actor movingActor = this._movingActors[moverIndex];
          // Only actors with queued move vectors are tested, so a ladder or cart resting on a mine
          // does not set it off until it moves.
          if (movingActor.MoveVectors.Count > 0)
          {
            for (int mineIndex = 0; mineIndex < mines.Count; ++mineIndex)
            {
              MineStatic mineStatic = mines[mineIndex];
              // Offsets of 0, 0 compare the zones at their current positions.
              if (mineStatic.On && mineStatic.Enabled && game.zone.Zones.IsZonesColliding(movingActor.Zones, 0, 0, mineStatic.ZonesDetect))
                mineStatic.ForceExplode();
            }
          }
        }
      }
      base.Update(elapsedMilliseconds);
    }
  }
}
