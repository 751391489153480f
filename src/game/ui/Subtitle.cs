namespace game.ui
{
    /// <summary>
    /// One subtitle entry of a video: the text key to show and when to show and hide it, in
    /// milliseconds from the start of the video.
    /// </summary>
    public class Subtitle
    {
        public Subtitle(int timeStart, int timeEnd, string text)
        {
            TimeStart = timeStart;
            TimeEnd = timeEnd;
            Text = text;
        }

        public int TimeStart { get; }

        public int TimeEnd { get; }

        /// <summary>
        /// Text key, looked up in the text bundles when the subtitle is shown.
        /// </summary>
        public string Text { get; }

        public override string ToString()
        {
            return string.Format("{0}-{1} {2}", TimeStart, TimeEnd, Text);
        }
    }
}
