namespace game.ui
{
    /// <summary>
    /// Shows and hides subtitles. The string overloads handle a simple text subtitle with no dialog
    /// object.
    /// </summary>
    public interface ISubtitleDisplayer
    {
        /// <summary>
        /// Get the current displayed subtitle
        /// </summary>
        /// <returns></returns>
        public SubtitleDialog GetSubtitle();

        /// <summary>
        /// Show a subtitle
        /// </summary>
        /// <param name="dialog">the subtitle to show</param>
        public void ShowSubtitle(SubtitleDialog dialog);

        /// <summary>
        /// Hide the subtitle and execute the hide action
        /// </summary>
        /// <param name="dialog">the subtitle to hide and close</param>
        public void HideSubtitle(SubtitleDialog dialog);

        /// <summary>
        /// Show a simple subtitle
        /// </summary>
        /// <param name="text">the subtitle to show</param>
        public void ShowSubtitle(string text);

        /// <summary>
        /// Hide the subtitle and execute the hide action
        /// </summary>
        public void HideSubtitle();

    }
}
