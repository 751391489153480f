using System.Collections.Generic;

namespace game.manager
{
	/// <summary>
	/// Achievement bridge to the platform service; most calls return a bool reporting success.
	/// </summary>
	public interface IAchievementManager
	{
        /// <summary>
        /// Init the manager
        /// </summary>
        public bool Init();

        /// <summary>
        /// Update the manager
        /// </summary>
        public void Update(int elapsedMilliseconds);

        /// <summary>
        /// Display the achievements screen
        /// </summary>
        public bool DisplayScreen();

        /// <summary>
        /// List all achievements and indicate if they are unlocked
        /// </summary>
        public Dictionary<string, bool> ListAchievements();

        /// <summary>
        /// Unlock an achievement
        /// </summary>
        /// <param name="code">the achievement name</param>
        public bool UnlockAchievement(string code);

        /// <summary>
        /// Unlock all achievements
        /// </summary>
        public bool UnlockAllAchievements();

        /// <summary>
        /// Lock an achievement
        /// </summary>
        /// <param name="code">the achievement name</param>
        public bool LockAchievement(string code);

        /// <summary>
        /// Reset all achievements
        /// </summary>
        public bool ResetAchievements();

        /// <summary>
        /// Exit the manager
        /// </summary>
        public bool Exit();

    }
}
