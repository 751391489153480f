/*
 * Forwards every achievement call to a pluggable backend held in AchievementManagerImpl, reached
 * through the lazily created Instance singleton. Until that field is set, the bool calls return
 * false and Update does nothing. ListAchievements then falls back to a list built from the text
 * table. The field must be assigned before Init or the other calls have any effect.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.text;

namespace game.manager
{
    public class AchievementManager : IAchievementManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(AchievementManager));

        /// <summary>
        /// Public so the owner can plug in a backend; while it is null every bool method returns
        /// false without calling anything.
        /// </summary>
        public IAchievementManager AchievementManagerImpl = null;

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, on the first read of
        /// Instance, even when several threads read it at the same time.
        /// </summary>
        private static readonly Lazy<AchievementManager> Lazy =
            new Lazy<AchievementManager>(() => new AchievementManager());

        public static AchievementManager Instance => Lazy.Value;

        public bool Init()
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.Init();
        }

        public void Update(int elapsedMilliseconds)
        {
            // Update is forwarded only when the backend is a LocalAchievementManager; any other
            // backend, or null, gets no ticks.
            if (AchievementManagerImpl is LocalAchievementManager)
            {
                AchievementManagerImpl.Update(elapsedMilliseconds);
            }
        }

        public bool DisplayScreen()
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.DisplayScreen();
        }


        /// <summary>
        /// Builds an all-locked map from the text keys: a key such as "achievement_x.aname" gives
        /// the code "achievement_x" mapped to false. Keys with the same part before the first dot
        /// collapse into one entry, and with no matching keys the map is empty.
        /// </summary>
        public static Dictionary<string, bool> GetAchievementList()
        {
            Logger.Info("Creating default achievement list");

            var achievements = new Dictionary<string, bool>();
            var keys = TextManager.Instance.GetKeys(s => s.StartsWith("achievement") && s.EndsWith(".aname"));

            Logger.Info("Listing {0} achievements", keys.Count);
            foreach (var key in keys)
            {
                var code = key.Split('.')[0];
                Logger.Debug(" - {0}", code);
                achievements[code] = false;
            }

            return achievements;
        }
        
        public Dictionary<string, bool> ListAchievements()
        {
            // Falls back to the text-based list both when no backend is set and when the backend
            // returns null, so the result here is never null.
            Dictionary<string, bool> list = null;
            if (AchievementManagerImpl != null)
            {
                list = AchievementManagerImpl.ListAchievements();
            }

            if (list == null)
            {
                list = GetAchievementList();
            }

            return list;
        }

        public bool UnlockAchievement(string code)
        {
            Logger.Info("Unlocking achievement : {0}", code);
            return AchievementManagerImpl != null && AchievementManagerImpl.UnlockAchievement(code);
        }

        public bool UnlockAllAchievements()
        {
            Logger.Info("Unlocking all achievements ");
            return AchievementManagerImpl != null && AchievementManagerImpl.UnlockAllAchievements();
        }

        public bool LockAchievement(string code)
        {
            Logger.Info("Locking achievement : {0}", code);
            return AchievementManagerImpl != null && AchievementManagerImpl.LockAchievement(code);
        }
        
        public bool ResetAchievements()
        {
            Logger.Info("Reset achievements ");
            return AchievementManagerImpl != null && AchievementManagerImpl.ResetAchievements();
        }

        public bool Exit()
        {
            return AchievementManagerImpl != null && AchievementManagerImpl.Exit();
        }
    }
}
