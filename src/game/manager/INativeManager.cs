using System;
using game.common;

namespace game.manager
{
	/// <summary>
	/// Access to operating system services; Init receives the running game.
	/// </summary>
	public interface INativeManager
	{
        /// <summary>
        /// Init the manager
        /// </summary>
        public bool Init(CommonGame game);

        /// <summary>
        /// Update the manager
        /// </summary>
        public void Update(int elapsedMilliseconds);

        /// <summary>
        /// Get the OS current language
        /// </summary>
        public string GetLanguage();

        /// <summary>
        /// Get the OS timecode
        /// </summary>
        public DateTime GetTime();

        /// <summary>
        /// Exit the manager
        /// </summary>
        public void Exit();
    }
}
