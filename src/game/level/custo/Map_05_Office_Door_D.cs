/*
 * Reshapes every zone of the objects colli01, colli02 and colli03 to a height of 8, keeping each
 * zone's bottom edge and recomputing its top and vertical centre; ids with no object are skipped.
 */
using System.Collections.Generic;
using game.component;
using game.interactive;
using game.logger;
using game.zone;

namespace game.level.custo
{
  public class Map_05_Office_Door_D : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_05_Office_Door_D));

    public override void InitCustomMap()
    {
      foreach (string id in new List<string>()
      {
        "colli01",
        "colli02",
        "colli03"
      })
      {
        InteractiveObject interactiveObject = InteractivesComponent.Instance.GetInteractiveObject(id);
        if (interactiveObject != null)
        {
          foreach (Zone zone in interactiveObject.Actor.Zones)
          {
            zone.Height = 8;
            zone.Top = zone.Bottom + zone.Height;
            zone.CenterY = zone.Bottom + zone.Height / 2;
            // Recomputed after resizing so that the tiles counted as occupied match the new
            // bounds.
            zone.ComputeOccupiedTilesCoordinates();
          }
        }
      }
      base.InitCustomMap();
    }
  }
}
