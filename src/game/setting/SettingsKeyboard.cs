using game.input;

namespace game.setting
{
    /// <summary>
    /// The keyboard bindings: each one is the input's own binding (InputComponent.KEY_*), fixed.
    /// </summary>
    public static class SettingsKeyboard
    {
        public static readonly SettingKey KEY_ACTIVATE = new SettingKey(InputComponent.KEY_INTERACT);

        public static readonly SettingKey KEY_INVENTORY = new SettingKey(InputComponent.KEY_INVENTORY);

        public static readonly SettingKey KEY_RUN = new SettingKey(InputComponent.KEY_RUN);

        public static readonly SettingKey KEY_PREVIOUS = new SettingKey(InputComponent.KEY_PREVIOUS);

        public static readonly SettingKey KEY_NEXT = new SettingKey(InputComponent.KEY_NEXT);
    }

    /// <summary>
    /// A key binding: the input's key.
    /// </summary>
    public class SettingKey
    {
        public SettingKey(InputComponent.Key inputKey)
        {
            InputKey = inputKey;
        }

        public InputComponent.Key InputKey { get; }
    }
}
