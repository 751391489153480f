/*
 * At init, turns SmartLogic off on the base walk state of every Being whose object id starts with
 * "bad", "good" or "box", when that state is a BehaviourStateWalkTarget.
 */
using game.actor;
using game.component;
using game.fsm.behaviour;
using game.interactive;
using System;

namespace game.level.custo
{
  public class Map_dlc1_02_Chapman_game01 : CustomMap
  {
    public override void InitCustomMap()
    {
      foreach (InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects)
      {
        if (interactiveObject.Id.StartsWith("bad") || interactiveObject.Id.StartsWith("good") || interactiveObject.Id.StartsWith("box"))
        {
          // Objects whose actor is not a Being, or whose base walk state is another type, are left
          // as they are.
          if (interactiveObject.Actor is Being actor && actor.BehaviourStateMachine.StateBaseWalk is BehaviourStateWalkTarget walkTarget)
            walkTarget.SmartLogic = false;
        }
      }
      base.InitCustomMap();
    }
  }
}
