// Stands in for MonoGame's Microsoft.Xna.Framework.Media.VideoPlayer, which MonoGame.Framework.DesktopGL
// 3.8.1 does not have. It plays a Video as time: the play position runs with real time, pauses,
// resumes, and the player stops at the video's end. There is no video
// decoder here, so each frame is a black picture.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch _clock = new Stopwatch();
        private MediaState _state = MediaState.Stopped;
        private Texture2D _frame;

        public Video Video { get; private set; }

        public bool IsDisposed { get; private set; }

        public MediaState State
        {
            get
            {
                CheckEnd();
                return _state;
            }
        }

        /// <summary>
        /// Time played into the video; zero when stopped.
        /// </summary>
        public TimeSpan PlayPosition
        {
            get
            {
                CheckEnd();
                if (_state == MediaState.Stopped || Video == null)
                {
                    return TimeSpan.Zero;
                }
                return _clock.Elapsed;
            }
        }

        public void Play(Video video)
        {
            CheckDisposed();
            if (video == null)
            {
                throw new ArgumentNullException(nameof(video));
            }
            if (Video != video)
            {
                _frame?.Dispose();
                _frame = null;
            }
            Video = video;
            _clock.Restart();
            _state = MediaState.Playing;
        }

        public void Pause()
        {
            CheckDisposed();
            if (State == MediaState.Playing)
            {
                _clock.Stop();
                _state = MediaState.Paused;
            }
        }

        /// <summary>
        /// Continues a paused video; a stopped one starts again from its beginning.
        /// </summary>
        public void Resume()
        {
            CheckDisposed();
            if (Video == null)
            {
                return;
            }
            MediaState state = State;
            if (state == MediaState.Stopped)
            {
                Play(Video);
            }
            else if (state == MediaState.Paused)
            {
                _clock.Start();
                _state = MediaState.Playing;
            }
        }

        public void Stop()
        {
            CheckDisposed();
            _clock.Reset();
            _state = MediaState.Stopped;
        }

        /// <summary>
        /// The current frame. Nothing decodes the video here, so it is a black picture.
        /// </summary>
        public Texture2D GetTexture()
        {
            CheckDisposed();
            if (Video == null)
            {
                throw new InvalidOperationException("Operation is not valid due to the current state of the object");
            }
            if (_frame == null)
            {
                GraphicsDevice graphicsDevice = Video.GraphicsDevice;
                if (graphicsDevice == null)
                {
                    return null;
                }
                _frame = new Texture2D(graphicsDevice, 1, 1);
                _frame.SetData(new[] { Color.Black });
            }
            return _frame;
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                _frame?.Dispose();
                _frame = null;
                _clock.Reset();
                _state = MediaState.Stopped;
                IsDisposed = true;
            }
        }

        private void CheckEnd()
        {
            if (_state == MediaState.Playing && Video != null && _clock.Elapsed >= Video.Duration)
            {
                _clock.Reset();
                _state = MediaState.Stopped;
            }
        }

        private void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(nameof(VideoPlayer));
            }
        }
    }
}
