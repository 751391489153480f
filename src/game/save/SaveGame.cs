using game.logger;
using game.persistence;
using game.persistence.compact;
using game.persistence.pojo;
using game.sprite;

namespace game.save
{
    /// <summary>
    /// Shortcuts for game code that saves: each does nothing (and says so) while the persistence is
    /// not set up yet, e.g. when a level is loaded before the game's after-init action ran.
    /// </summary>
    public static class SaveGame
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SaveGame));

        public static bool Available => PersistenceManager.Instance != null;

        /// <summary>
        /// A new manual save of the current state.
        /// </summary>
        public static bool Save()
        {
            if (!Available)
            {
                Logger.Warn("No persistence, game not saved");
                return false;
            }

            PersistenceManager.Instance.SaveState();
            return true;
        }

        /// <summary>
        /// The autosave made when the hero enters a map, at its entry point.
        /// </summary>
        public static bool AutoSave(string map, int x, int y, OrientationType orientation)
        {
            if (!Available)
            {
                Logger.Warn("No persistence, no autosave on entering {0}", map);
                return false;
            }

            PersistenceManager.Instance.SaveStateAuto(map, x, y, orientation);
            return true;
        }

        public static bool IsAutosave(SavePojo save)
        {
            return save != null && (save.AutosaveId != 0 || save.Name == CompactPersistenceManager.SAVE_AUTO_FILE);
        }
    }
}
