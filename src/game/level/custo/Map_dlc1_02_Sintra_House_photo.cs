/*
 * Forces the hero's speed to LUDICROUS on every Update, overriding any other change made while on
 * this map. On exit it clears the walk action, triggers STOP and sets the speed back to NORMAL.
 */
using game.action;
using game.actor;
using game.component;
using game.fsm.move.actor;
using game.interaction.behaviour;
using game.interactive;

namespace game.level.custo
{
  public class Map_dlc1_02_Sintra_House_photo : CustomMap
  {
    public override void Update(int elapsedMilliseconds)
    {
      InteractivesComponent.Instance.GetHero(true).SpeedType = SpeedType.LUDICROUS;
      base.Update(elapsedMilliseconds);
    }

    public override void ExitCustomMap()
    {
      Hero hero = InteractivesComponent.Instance.GetHero(true);
      hero.CurrentWalkAction = null;
      // Clearing the walk action and stopping happen before the speed reset, so the hero leaves
      // the map standing still.
      hero.ActorStateMachine.TriggerTransition(ActorTransitions.STOP);
      hero.SpeedType = SpeedType.NORMAL;
      base.ExitCustomMap();
    }
  }
}
