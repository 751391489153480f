/*
 * Edits the loaded macro with the listed id: its first ActorChangeSolid for the listed actor whose
 * Solid is 0 gets InteractiveObject.SolidForObject instead.
 */
using System;
using game.component;
using game.interaction;
using game.interaction.action.actor;
using game.interactive;
using game.logger;

namespace game.level.custo
{
  public class Map_05_Office_Door_E : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_05_Office_Door_E));

    public override void InitCustomMap()
    {
      InteractionMacro interactionMacro = this.Map.Macros.Interactions.Find(interaction => interaction is InteractionMacro && ((InteractionMacro) interaction).Id == "sosa_coffee_chat_end") as InteractionMacro;
      // The change is made on the interaction object itself, so every later run of the macro on
      // this map uses the new value. Nothing changes when the macro is missing.
      if (interactionMacro != null)
        ((ActorChangeSolid) interactionMacro.FindFirstChildrenInteraction(interaction => interaction is ActorChangeSolid && "Sosa_coffee" == ((ActorChangeSolid) interaction).Id && ((ActorChangeSolid) interaction).Solid == 0)).Solid = InteractiveObject.SolidForObject;
      base.InitCustomMap();
    }
  }
}
