namespace game.video
{
    /// <summary>
    /// One scrolling text of a video (credits and the like): the text key to show and when, in
    /// milliseconds from the start of the video. TimeEnd is 0 when the text scrolls until the end.
    /// </summary>
    public class Scroll
    {
        public Scroll(int timeStart, int timeEnd, string text)
        {
            TimeStart = timeStart;
            TimeEnd = timeEnd;
            Text = text;
        }

        public int TimeStart { get; }

        public int TimeEnd { get; }

        /// <summary>
        /// Text key; each line of the text is one line of the scroll, a leading "_" marks a heading.
        /// </summary>
        public string Text { get; }

        public override string ToString()
        {
            return string.Format("{0}-{1} {2}", TimeStart, TimeEnd, Text);
        }
    }
}
