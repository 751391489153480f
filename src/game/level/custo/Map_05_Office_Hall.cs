/*
 * At init, makes the three listed employee actors solid as objects. It also appends a Wait of
 * 15000 to the map event group with the listed id, with children that disable those same three
 * actors once the wait completes.
 */
using System;
using game.component;
using game.interaction;
using game.interaction.action.actor;
using game.interaction.action.general;
using game.interactive;
using game.logger;
using game.ui;

namespace game.level.custo
{
  public class Map_05_Office_Hall : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_05_Office_Hall));

    public override void InitCustomMap()
    {
      string[] ids = new string[3]
      {
        "employee_dumont_02",
        "employee_dumont_04",
        "employee_dumont_05"
      };
      for (int index = 0; index < ids.Length; ++index)
        InteractivesComponent.Instance.InteractiveObjects.Find(o => o.Id == ids[index]).SetSolid(InteractiveObject.SolidForObject);
      if (this.Map.MapEvents.FindFirstChildrenInteraction(interaction => interaction is InteractionGroup && ((InteractionGroup) interaction).Id == "After Dumont employees") is InteractionGroup interactionGroup)
      {
        Wait wait = new Wait();
        wait.Value = 15000;
        interactionGroup.AddInteraction(wait);
        // Disable actions are children of the wait rather than of the group, so they run only
        // after the wait.
        for (int index = 0; index < ids.Length; ++index)
          wait.AddInteraction(new ActorChangeEnabled()
          {
            Id = ids[index],
            Enabled = false
          });
      }
      base.InitCustomMap();
    }
  }
}
