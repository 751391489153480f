// Stands in for Android.Media.MediaPlayer: a player that behaves as a device's does, with its states (idle,
// initialized, prepared, started, paused, stopped, completed, error, released) and its listeners, but shows no
// picture and plays no sound. Prepare reads the source's length and picture size from its headers (see MediaFile);
// the position advances with real time while it plays; at the end it completes. A call in a state that does not
// allow it does what Android does: prepare and setDataSource throw, the others put the player in the error state
// and report error -38 (invalid operation), then completion. Listeners are called on the main thread.
// This host streams nothing: a source that is not a file fails to prepare.
using System;
using System.Diagnostics;
using System.Threading;
using Android.Content;

namespace Android.Media {
    public class MediaPlayer : Java.Lang.Object {
        private const int InvalidOperation = -38;

        private enum State {
            Idle, Initialized, Prepared, Started, Paused, Stopped, PlaybackCompleted, Error, End
        }

        private readonly object _lock = new object();
        private State _state = State.Idle;
        private string _path;
        private long _offset;
        private long _length;
        private Android.Net.Uri _uri;
        private MediaFile _file;
        private long _positionMs;
        private long _playingSince;
        private Timer _endTimer;
        private int _generation;

        private IOnPreparedListener _onPrepared;
        private IOnVideoSizeChangedListener _onVideoSizeChanged;
        private IOnCompletionListener _onCompletion;
        private IOnErrorListener _onError;

        /// <summary>
        /// This player has no info events to report: it renders no frames and buffers nothing.
        /// </summary>
        public void SetOnInfoListener(IOnInfoListener listener) {
        }

        public void SetOnPreparedListener(IOnPreparedListener listener) {
            _onPrepared = listener;
        }

        public void SetOnVideoSizeChangedListener(IOnVideoSizeChangedListener listener) {
            _onVideoSizeChanged = listener;
        }

        public void SetOnCompletionListener(IOnCompletionListener listener) {
            _onCompletion = listener;
        }

        public void SetOnErrorListener(IOnErrorListener listener) {
            _onError = listener;
        }

        public void SetDataSource(Context context, Android.Net.Uri uri) {
            lock (_lock) {
                Require("setDataSource", State.Idle);
                _uri = uri;
                _state = State.Initialized;
            }
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) {
            lock (_lock) {
                Require("setDataSource", State.Idle);
                _path = fd.Path;
                _offset = offset;
                _length = length;
                _state = State.Initialized;
            }
        }

        public void Prepare() {
            lock (_lock) {
                Require("prepare", State.Initialized, State.Stopped);
                var path = _path;
                if (path == null && _uri.Scheme == "file") {
                    path = _uri.ToString().Substring("file://".Length);
                }
                if (path == null || !System.IO.File.Exists(path)) {
                    throw new Java.IO.IOException("Prepare failed.: status=0x1");
                }
                _file = MediaFile.Read(path, _offset, _path == null ? -1 : _length);
                _positionMs = 0;
                _state = State.Prepared;
                var file = _file;
                Raise(() => _onVideoSizeChanged?.OnVideoSizeChanged(this, file.VideoWidth, file.VideoHeight));
                Raise(() => _onPrepared?.OnPrepared(this));
            }
        }

        public int VideoWidth {
            get {
                lock (_lock) {
                    return _file?.VideoWidth ?? 0;
                }
            }
        }

        public int VideoHeight {
            get {
                lock (_lock) {
                    return _file?.VideoHeight ?? 0;
                }
            }
        }

        public bool IsPlaying {
            get {
                lock (_lock) {
                    CheckEnd();
                    return _state == State.Started;
                }
            }
        }

        public void Start() {
            lock (_lock) {
                if (!Allowed(State.Prepared, State.Started, State.Paused, State.PlaybackCompleted)) {
                    return;
                }
                if (_state == State.Started) {
                    return;
                }
                if (_state == State.PlaybackCompleted) {
                    _positionMs = 0;
                }
                _state = State.Started;
                _playingSince = Stopwatch.GetTimestamp();
                ScheduleEnd();
            }
        }

        public void Pause() {
            lock (_lock) {
                if (!Allowed(State.Started, State.Paused, State.PlaybackCompleted)) {
                    return;
                }
                _positionMs = Position();
                _state = State.Paused;
                CancelEnd();
            }
        }

        public void Stop() {
            lock (_lock) {
                if (!Allowed(State.Prepared, State.Started, State.Stopped, State.Paused, State.PlaybackCompleted)) {
                    return;
                }
                _positionMs = 0;
                _state = State.Stopped;
                CancelEnd();
            }
        }

        /// <summary>
        /// There is no sound device on this host.
        /// </summary>
        public void SetVolume(float leftVolume, float rightVolume) {
        }

        /// <summary>
        /// The picture would go to the holder's surface; this player shows none.
        /// </summary>
        public void SetDisplay(Android.Views.ISurfaceHolder sh) {
        }

        public void Reset() {
            lock (_lock) {
                CancelEnd();
                _generation++;
                _state = State.Idle;
                _path = null;
                _uri = null;
                _file = null;
                _positionMs = 0;
            }
        }

        public void Release() {
            lock (_lock) {
                CancelEnd();
                _generation++;
                _state = State.End;
                _onPrepared = null;
                _onVideoSizeChanged = null;
                _onCompletion = null;
                _onError = null;
            }
        }

        private long Position() {
            if (_state != State.Started) {
                return _positionMs;
            }
            var played = (long) Stopwatch.GetElapsedTime(_playingSince).TotalMilliseconds;
            return Math.Min(_positionMs + played, _file.DurationMs);
        }

        /// <summary>
        /// Playing past the end completes the playback.
        /// </summary>
        private void CheckEnd() {
            if (_state != State.Started || Position() < _file.DurationMs) {
                return;
            }
            _positionMs = _file.DurationMs;
            _state = State.PlaybackCompleted;
            CancelEnd();
            Raise(() => _onCompletion?.OnCompletion(this));
        }

        private void ScheduleEnd() {
            CancelEnd();
            var remaining = Math.Max(0, _file.DurationMs - _positionMs);
            _endTimer = new Timer(_ => {
                lock (_lock) {
                    CheckEnd();
                }
            }, null, remaining, Timeout.Infinite);
        }

        private void CancelEnd() {
            _endTimer?.Dispose();
            _endTimer = null;
        }

        private void Require(string call, params State[] states) {
            if (Array.IndexOf(states, _state) < 0) {
                throw new Java.Lang.IllegalStateException(call + " called in state " + _state);
            }
        }

        private bool Allowed(params State[] states) {
            if (Array.IndexOf(states, _state) >= 0) {
                return true;
            }
            if (_state == State.End) {
                throw new Java.Lang.IllegalStateException("the player has been released");
            }
            CancelEnd();
            _state = State.Error;
            Raise(() => {
                var handled = _onError != null && _onError.OnError(this, (MediaError) InvalidOperation, 0);
                if (!handled) {
                    _onCompletion?.OnCompletion(this);
                }
            });
            return false;
        }

        /// <summary>
        /// Calls a listener on the main thread, unless the player is reset or released first (which drops the
        /// events still pending, as Android's does).
        /// </summary>
        private void Raise(Action action) {
            var generation = _generation;
            Stubs.ActivityHost.Post(() => {
                lock (_lock) {
                    if (generation != _generation) {
                        return;
                    }
                }
                action();
            });
        }

        public interface IOnInfoListener {
            bool OnInfo(MediaPlayer mp, MediaInfo what, int extra);
        }

        public interface IOnPreparedListener {
            void OnPrepared(MediaPlayer mp);
        }

        public interface IOnVideoSizeChangedListener {
            void OnVideoSizeChanged(MediaPlayer mp, int width, int height);
        }

        public interface IOnCompletionListener {
            void OnCompletion(MediaPlayer mp);
        }

        public interface IOnErrorListener {
            bool OnError(MediaPlayer mp, MediaError what, int extra);
        }
    }

    /// <summary>
    /// Info events; this player reports none.
    /// </summary>
    public enum MediaInfo {
    }

    /// <summary>
    /// Error codes; the one this player reports is -38, Android's invalid operation, which has no name.
    /// </summary>
    public enum MediaError {
    }
}
