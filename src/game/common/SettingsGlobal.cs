namespace game.common {
    /// <summary>
    /// Settings fixed for the whole program.
    /// </summary>
    public static class SettingsGlobal {
        /// <summary>
        /// Root folder of the game content, relative to the program's folder.
        /// </summary>
        public const string ContentDirectory = "Content";
    }
}
