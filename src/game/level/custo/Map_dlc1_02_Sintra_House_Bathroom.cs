/*
 * On the "bath" object, finds the first play-cutscene interaction. If the enable action for the
 * listed actor is not among its children but is found under the cutscene's parent container, that
 * action is moved under the cutscene.
 */
using System;
using game.component;
using game.interaction;
using game.interaction.action;
using game.interaction.action.actor;
using game.interaction.action.media;

namespace game.level.custo
{
  public class Map_dlc1_02_Sintra_House_Bathroom : CustomMap
  {
    public override void InitCustomMap()
    {
      if (InteractivesComponent.Instance.GetInteractiveObject("bath").FindFirstChildrenInteractionOfType(InteractionActionType.MEDIA_PLAY_CUTSCENE.ToString()) is PlayCutscene playCutscene)
      {
        // This check makes the move happen at most once, even if init runs again on an already
        // edited tree.
        if (!(playCutscene.FindFirstChildrenInteraction(interaction => interaction is ActorChangeEnabled && ((ActorChangeEnabled) interaction).Id == "kate_bath") is ActorChangeEnabled))
        {
          if (playCutscene.ParentContainer.FindFirstChildrenInteraction(interaction => interaction is ActorChangeEnabled && ((ActorChangeEnabled) interaction).Id == "kate_bath") is ActorChangeEnabled kateBathEnable)
          {
            // Removed from its old container before being added, so the action sits in one place
            // only.
            kateBathEnable.ParentContainer.RemoveInteraction(kateBathEnable);
            playCutscene.AddInteraction(kateBathEnable);
          }
        }
      }
      base.InitCustomMap();
    }
  }
}
