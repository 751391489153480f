/*
 * While this map is active, a touch listener turns every tap into the ActivateObjectAction
 * dispatched by the input component. The listener is created once and added on init, and the same
 * instance is removed on exit.
 */
using game.action;
using game.component;
using game.input;
using game.logger;
using Microsoft.Xna.Framework;

namespace game.level.custo
{
  public class Map_dlc1_03_OfficeHugo_cam : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_dlc1_03_OfficeHugo_cam));
    private TouchListener _touchListener;

    public Map_dlc1_03_OfficeHugo_cam()
    {
      // A single instance is kept so that the object passed to RemoveListener is the one added in
      // InitCustomMap.
      this._touchListener = new TouchAdapter()
      {
        TouchTappedAction = evnt => InputComponent.Instance.ActionToDispatch = GameAction.ActivateObjectAction
      };
    }

    public override void InitCustomMap()
    {
      TouchManager.Instance.AddListener(this._touchListener);
      base.InitCustomMap();
    }

    public override void ExitCustomMap()
    {
      TouchManager.Instance.RemoveListener(this._touchListener);
      base.ExitCustomMap();
    }
  }
}
