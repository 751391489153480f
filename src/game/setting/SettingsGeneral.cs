namespace game.setting
{
    /// <summary>
    /// The general options: language, volumes (0..99) and the flash limiting.
    /// </summary>
    public static class SettingsGeneral
    {
        /// <summary>
        /// Its default is chosen by SettingsManager from the device language.
        /// </summary>
        public static readonly Setting LOCALE = new Setting("locale", SettingsManager.DEFAULT_LOCALE);

        public static readonly Setting SOUND_VOLUME = new Setting("sound_volume", "80");

        public static readonly Setting MUSIC_VOLUME = new Setting("music_volume", "80");

        /// <summary>
        /// "true" keeps blinking lights steady (epilepsy safety).
        /// </summary>
        public static readonly Setting LIMIT_FLASH = new Setting("limit_flash", "false");

        public static readonly Setting[] ALL = { LOCALE, SOUND_VOLUME, MUSIC_VOLUME, LIMIT_FLASH };
    }
}
