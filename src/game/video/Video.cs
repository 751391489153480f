using Microsoft.Xna.Framework;

namespace game.video
{
    /// <summary>
    /// One video of the media descriptor: its file (base name, no extension), the soundtrack played
    /// beside it, the colour around it and its subtitle file. The loaded MonoGame video is kept in
    /// VideoXna while it plays.
    /// </summary>
    public class Video
    {
        public Video(string videoFile, string audioFile, Color backgroundColor, string subtitles)
        {
            VideoFile = videoFile;
            AudioFile = audioFile;
            BackgroundColor = backgroundColor;
            Subtitles = subtitles;
        }

        public string VideoFile { get; }

        /// <summary>
        /// "&lt;VideoFile&gt;.ogg", read from the video folder.
        /// </summary>
        public string AudioFile { get; }

        public Color BackgroundColor { get; }

        /// <summary>
        /// File of subtitles and scrolls in the video folder, or null.
        /// </summary>
        public string Subtitles { get; }

        public Microsoft.Xna.Framework.Media.Video VideoXna { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2})", VideoFile, AudioFile, Subtitles);
        }
    }
}
