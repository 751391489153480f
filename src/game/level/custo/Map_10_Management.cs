/*
 * Records whether the watching character "toad" has spotted someone and exposes that to map
 * scripts. Init makes toad and, if present, toad2 solid and clears the flag. Update sets the flag
 * when toad's Watch has a spotted being inside its detect zone. The flag stays set until
 * RESET_DETECT clears it, and the ON_DETECT event's test returns it.
 */
using game.actor;
using game.component;
using game.interactive;
using game.logger;
using game.persistence;

namespace game.level.custo
{
  public class Map_10_Management : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_10_Management));
    private bool _detected;
    private InteractiveCharacter _toad;

    public Map_10_Management()
    {
      this.CustomActions["RESET_DETECT"] = (action, actor) =>
      {
        this._detected = false;
        action.ResolveChildActions(actor);
      };
      // The event test holds this map so that it can read the private flag.
      this.CustomEvents["ON_DETECT"] = new Map_10_Management.InnerJavaEventTest(this);
    }

    public override void InitCustomMap()
    {
      this._toad = (InteractiveCharacter) InteractivesComponent.Instance.GetInteractiveObject("toad");
      this._toad.SetSolid(true);
      this._detected = false;
      if (InteractivesComponent.Instance.GetInteractiveObject("toad2") is InteractiveCharacter interactiveObject)
        interactiveObject.SetSolid(true);
      base.InitCustomMap();
    }

    public override void Update(int elapsedMilliseconds)
    {
      // Once the flag is set, Watch is not read again until a reset.
      if (this._toad != null && this._toad.Enabled && !this._detected)
      {
        game.interaction.behaviour.Watch watch = ((Being) this._toad.Actor).BehaviourStateMachine.Watch;
        if (watch != null && watch.SpottedBeing != null && watch.IsInDetectZone)
          this._detected = true;
      }
      base.Update(elapsedMilliseconds);
    }

    private class InnerJavaEventTest : game.interaction.evnt.JavaEventTest
    {
      private readonly Map_10_Management _map;

      public InnerJavaEventTest(Map_10_Management map) => this._map = map;

      public override bool Init(game.interaction.InteractionContainer parentJavaEvent)
      {
        this.ParentJavaEvent = parentJavaEvent;
        // Repeat is false, Timer is 10, and returning true accepts the initialisation.
        this.Repeat = false;
        this.Timer = 10;
        return true;
      }

      public override bool Test() => this._map._detected;
    }
  }
}
