using System;
using game.input;
using Microsoft.Xna.Framework.Input;

namespace game.setting
{
    /// <summary>
    /// The keyboard bindings the player can set: each one is the input's own binding
    /// (InputComponent.KEY_*), so a changed setting takes effect at once.
    /// </summary>
    public static class SettingsKeyboard
    {
        public static readonly SettingKey KEY_ACTIVATE = new SettingKey("key_activate", InputComponent.KEY_INTERACT);

        public static readonly SettingKey KEY_INVENTORY = new SettingKey("key_inventory", InputComponent.KEY_INVENTORY);

        public static readonly SettingKey KEY_RUN = new SettingKey("key_run", InputComponent.KEY_RUN);

        public static readonly SettingKey KEY_PREVIOUS = new SettingKey("key_previous", InputComponent.KEY_PREVIOUS);

        public static readonly SettingKey KEY_NEXT = new SettingKey("key_next", InputComponent.KEY_NEXT);

        public static readonly Setting[] ALL = { KEY_ACTIVATE, KEY_INVENTORY, KEY_RUN, KEY_PREVIOUS, KEY_NEXT };
    }

    /// <summary>
    /// A key binding kept as the names of its three player keys, e.g. "E|Space|None". The fixed
    /// key of the binding is not a setting.
    /// </summary>
    public class SettingKey : Setting
    {
        public SettingKey(string id, InputComponent.Key inputKey) : base(id, ToText(inputKey))
        {
            InputKey = inputKey;
        }

        public InputComponent.Key InputKey { get; }

        public override string Value
        {
            get => ToText(InputKey);
            set
            {
                string[] names = (value ?? DefaultValue).Split('|');
                if (names.Length != 3 || !TryParse(names[0], out Keys key1) || !TryParse(names[1], out Keys key2)
                    || !TryParse(names[2], out Keys key3))
                {
                    // not a binding: keep the current one
                    return;
                }

                InputKey.Keycode1 = key1;
                InputKey.Keycode2 = key2;
                InputKey.Keycode3 = key3;
            }
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }

        private static string ToText(InputComponent.Key key)
        {
            return string.Format("{0}|{1}|{2}", key.Keycode1, key.Keycode2, key.Keycode3);
        }

        private static bool TryParse(string name, out Keys key)
        {
            return Enum.TryParse(name, true, out key) && Enum.IsDefined(key);
        }
    }
}
