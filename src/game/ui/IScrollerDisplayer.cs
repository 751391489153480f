namespace game.ui
{
    /// <summary>
    /// Shows and hides scrollers; hiding also runs the scroller's hide action.
    /// </summary>
    public interface IScrollerDisplayer
    {
        /// <summary>
        /// Show a scroller
        /// </summary>
        /// <param name="scroller">the scroller</param>
        public void ShowScroller(Scroller scroller);

        /// <summary>
        /// Hide the scroller and execute the hide action
        /// </summary>
        /// <param name="scroller">the scroller to hide and close</param>
        public void HideScroller(Scroller scroller);
    }
}
