using game.input;

namespace game.setting
{
    /// <summary>
    /// The gamepad bindings: each one is the input's own binding (InputComponent.BUTTON_*), fixed.
    /// </summary>
    public static class SettingsGamepad
    {
        public static readonly SettingButton BUTTON_ACTIVATE = new SettingButton(InputComponent.BUTTON_ACTIVATE);
    }

    /// <summary>
    /// A gamepad binding: the input's button.
    /// </summary>
    public class SettingButton
    {
        public SettingButton(InputComponent.Button inputButton)
        {
            InputButton = inputButton;
        }

        public InputComponent.Button InputButton { get; }
    }
}
