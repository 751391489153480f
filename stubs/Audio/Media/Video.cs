// Stands in for MonoGame's Microsoft.Xna.Framework.Media.Video, which MonoGame.Framework.DesktopGL
// 3.8.1 does not have. It holds what the video's content file says (file, length, size); there is no video decoder on this host.
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video : IDisposable
    {
        internal Video(GraphicsDevice graphicsDevice, string fileName, float durationMilliseconds)
        {
            GraphicsDevice = graphicsDevice;
            FileName = fileName;
            Duration = TimeSpan.FromMilliseconds(durationMilliseconds);
        }

        internal GraphicsDevice GraphicsDevice { get; }

        /// <summary>
        /// The video file the content file points at.
        /// </summary>
        public string FileName { get; }

        public TimeSpan Duration { get; }

        public int Width { get; internal set; }

        public int Height { get; internal set; }

        public VideoSoundtrackType VideoSoundtrackType { get; internal set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
