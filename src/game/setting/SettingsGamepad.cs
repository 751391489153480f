using System;
using game.input;

namespace game.setting
{
    /// <summary>
    /// The gamepad bindings the player can set: each one is the input's own binding
    /// (InputComponent.BUTTON_*), so a changed setting takes effect at once.
    /// </summary>
    public static class SettingsGamepad
    {
        public static readonly SettingButton BUTTON_ACTIVATE = new SettingButton("button_activate", InputComponent.BUTTON_ACTIVATE);

        public static readonly SettingButton BUTTON_INVENTORY = new SettingButton("button_inventory", InputComponent.BUTTON_INVENTORY);

        public static readonly SettingButton BUTTON_RUN = new SettingButton("button_run", InputComponent.BUTTON_RUN);

        public static readonly SettingButton BUTTON_PREVIOUS = new SettingButton("button_previous", InputComponent.BUTTON_PREVIOUS);

        public static readonly SettingButton BUTTON_NEXT = new SettingButton("button_next", InputComponent.BUTTON_NEXT);

        public static readonly Setting[] ALL = { BUTTON_ACTIVATE, BUTTON_INVENTORY, BUTTON_RUN, BUTTON_PREVIOUS, BUTTON_NEXT };
    }

    /// <summary>
    /// A gamepad binding kept as the names of its three buttons, e.g. "Y|Select|Y". A missing or
    /// unknown second or third button repeats the first, as InputComponent.Button does.
    /// </summary>
    public class SettingButton : Setting
    {
        public SettingButton(string id, InputComponent.Button inputButton) : base(id, ToText(inputButton))
        {
            InputButton = inputButton;
        }

        public InputComponent.Button InputButton { get; }

        public override string Value
        {
            get => ToText(InputButton);
            set
            {
                string[] names = (value ?? DefaultValue).Split('|');
                if (!TryParse(names, 0, out GamepadButton button1))
                {
                    // not a binding: keep the current one
                    return;
                }

                InputButton.Button1 = button1;
                InputButton.Button2 = TryParse(names, 1, out GamepadButton button2) ? button2 : button1;
                InputButton.Button3 = TryParse(names, 2, out GamepadButton button3) ? button3 : button1;
            }
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }

        private static string ToText(InputComponent.Button button)
        {
            return string.Format("{0}|{1}|{2}", button.Button1, button.Button2, button.Button3);
        }

        private static bool TryParse(string[] names, int index, out GamepadButton button)
        {
            button = default(GamepadButton);
            return index < names.Length && Enum.TryParse(names[index], true, out button) && Enum.IsDefined(button);
        }
    }
}
