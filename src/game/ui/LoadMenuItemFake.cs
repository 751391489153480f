/*
 * A load row that runs the action it was given once the game has faded and quit, instead of
 * restoring a save. It otherwise follows the same sound, fade, freeze and hide steps as
 * LoadMenuItem.Load, but without logging.
 */
using System;

using game.component;
using game.persistence.pojo;
using game.sound;
using game.sprite;
using game.texture;
using game.timer;

namespace game.ui
{
    public class LoadMenuItemFake : LoadMenuItem
    {
        private Action _callback;
        
        
        public LoadMenuItemFake(LoadMenu loadMenu, SavePojo fakeSavePojo, Action callback, int index) : base(loadMenu, fakeSavePojo, index)
        {
            _callback = callback;
         }

        public override void Load()
        {
            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_accept"), null, null, 0, null);
            ScreenFaderComponent.Instance.StartFadeIn(1);
            // Reaches the menu through the LoadMenu property because the base class's field is
            // private.
            LoadMenu.Inputable = false;
            TimerComponent.Instance.AddTimedCallback(UiComponent.FadeTimer, 1, true, true, () =>
            {
                UiComponent.Instance.QuitGame(null, () =>
                {
                    _callback.Invoke();
                });
            });
            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_ALL);
            UiComponent.Instance.HideCurrentComponent();
        }
    }
}
