/*
 * Collects the Beings whose object ids start with "BH". Each Update, any of them whose current
 * behaviour state is a BehaviourStateWalkTarget gets SmartLogic cleared, so the setting is applied
 * again every time that state becomes current.
 */
using System.Collections.Generic;
using game.actor;
using game.component;
using game.fsm.behaviour;
using game.interactive;

namespace game.level.custo
{
  public class Map_dlc1_02_Chapman_game03 : CustomMap
  {
    private List<Being> _beingsToChange = new List<Being>();

    public override void InitCustomMap()
    {
      foreach (InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects)
      {
        if (interactiveObject.Id.StartsWith("BH"))
        {
          Being being = interactiveObject.Actor as Being;
          if (being != null)
            this._beingsToChange.Add(being);
        }
      }
      base.InitCustomMap();
    }

    public override void Update(int elapsedMilliseconds)
    {
      // Nothing is removed from the list, so walking it backwards gives the same result as walking
      // it forwards.
      for (int index = this._beingsToChange.Count - 1; index >= 0; --index)
      {
        if (this._beingsToChange[index].BehaviourStateMachine.CurrentState is BehaviourStateWalkTarget walkTarget)
          walkTarget.SmartLogic = false;
      }
      base.Update(elapsedMilliseconds);
    }
  }
}
