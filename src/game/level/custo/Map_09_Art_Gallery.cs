/*
 * Reflection map that, at init, sets the Y of the first PositionAction under "spader_trig" to
 * 2090. Each Update, when the UI is about to show the inventory, it plays an error sound and hides
 * the current component. A timed callback then shows a dialog with a name, text and portrait taken
 * from the managers, and closing that dialog hides it again.
 */
using System;
using game.component;
using game.interaction;
using game.interaction.action.actor;
using game.interactive;
using game.logger;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.ui;

namespace game.level.custo
{
  public class Map_09_Art_Gallery : ReflectionMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_09_Art_Gallery));

    public override void InitCustomMap()
    {
      if (InteractivesComponent.Instance.GetInteractiveObject("spader_trig").FindFirstChildrenInteraction(interaction => interaction is PositionAction) is PositionAction positionAction)
        positionAction.Y = 2090;
      base.InitCustomMap();
    }

    public override void Update(int elapsedMilliseconds)
    {
      // NextUiItem is checked every frame, so every attempt to open the inventory on this map is
      // refused this way.
      if (UiComponent.Instance.NextUiItem is Inventory)
      {
        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_error_machine"));
        UiComponent.Instance.HideCurrentComponent();
        TimerComponent.Instance.AddTimedCallback(1, 1, true, false, () => UiComponent.Instance.ShowDialog(DialogTheme.DEFAULT, TextManager.Instance.GetText("name.Brian"), TextManager.Instance.GetText("actor.BOA.Inventory.01"), TextureManager.Instance.GetTexture("people_brian_devil_mask_normal_c"), null, new int[2], true, false, 0, null, () => UiComponent.Instance.HideCurrentComponent()));
      }
      base.Update(elapsedMilliseconds);
    }
  }
}
