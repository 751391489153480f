using game.input;

namespace game.setting
{
    /// <summary>
    /// The gamepad bindings: each one is the input's own binding (InputComponent.BUTTON_*), fixed.
    /// </summary>
    public static class SettingsGamepad
    {
        public static readonly SettingButton BUTTON_ACTIVATE = new SettingButton(InputComponent.BUTTON_ACTIVATE);

        public static readonly SettingButton BUTTON_INVENTORY = new SettingButton(InputComponent.BUTTON_INVENTORY);

        public static readonly SettingButton BUTTON_RUN = new SettingButton(InputComponent.BUTTON_RUN);

        public static readonly SettingButton BUTTON_PREVIOUS = new SettingButton(InputComponent.BUTTON_PREVIOUS);

        public static readonly SettingButton BUTTON_NEXT = new SettingButton(InputComponent.BUTTON_NEXT);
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
