/*
 * Saves the persistent "Building" variable and sets it to "damned" while the map is active, then
 * restores the saved value on exit. Init also changes the first map-event Wait whose Value is 2500
 * to 4000.
 */
using System;
using game.interaction;
using game.interaction.action.general;
using game.persistence;

namespace game.level.custo
{
  public class Map_dlc1_02_Chapman_game_Wakeup : CustomMap
  {
    private string _previousBuildingValue;

    public override void InitCustomMap()
    {
      this._previousBuildingValue = PersistenceManager.Instance.VariablePersistenceManager.GetVarString("Building");
      PersistenceManager.Instance.VariablePersistenceManager.SetVariable("Building", "damned");
      if (this.Map.MapEvents.FindFirstChildrenInteraction(interaction => interaction is Wait && ((Wait) interaction).Value == 2500) is Wait wait)
        wait.Value = 4000;
      base.InitCustomMap();
    }

    public override void ExitCustomMap()
    {
      // Restores whatever GetVarString returned in InitCustomMap, so the restore depends on that
      // method having run first.
      PersistenceManager.Instance.VariablePersistenceManager.SetVariable("Building", this._previousBuildingValue);
      base.ExitCustomMap();
    }
  }
}
