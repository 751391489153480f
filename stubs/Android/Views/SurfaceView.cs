// Stands in for Android.Views.SurfaceView and its holder: a view with a drawing surface of its own. The surface
// exists while the view is attached to a window that is visible: it is created (on the main thread, after the
// view was added or the window shown, as Android does on its next frame) and destroyed when the window is hidden
// or when SurfaceView's own OnDetachedFromWindow runs. Callbacks are told of each. Nothing is drawn on it.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views {
    public class SurfaceView : View {
        private readonly SurfaceHolder _holder;
        private bool _attached;

        public SurfaceView(Context context) : base(context) {
            _holder = new SurfaceHolder(this);
        }

        public ISurfaceHolder Holder => _holder;

        protected internal override void OnAttachedToWindow() {
            base.OnAttachedToWindow();
            _attached = true;
            CreateSurfaceLater();
        }

        protected internal override void OnDetachedFromWindow() {
            _attached = false;
            _holder.Destroy();
            base.OnDetachedFromWindow();
        }

        internal override void DispatchWindowVisibilityChanged(bool visible) {
            if (visible) {
                CreateSurfaceLater();
            } else {
                _holder.Destroy();
            }
        }

        private void CreateSurfaceLater() {
            Stubs.ActivityHost.Post(() => {
                if (_attached && AttachedWindow != null && AttachedWindow.Visible) {
                    _holder.Create();
                }
            });
        }

        private sealed class SurfaceHolder : ISurfaceHolder {
            private readonly SurfaceView _view;
            private readonly List<ISurfaceHolderCallback> _callbacks = new List<ISurfaceHolderCallback>();
            private bool _hasSurface;
            private int _fixedWidth = -1;
            private int _fixedHeight = -1;

            internal SurfaceHolder(SurfaceView view) {
                _view = view;
            }

            public void AddCallback(ISurfaceHolderCallback callback) {
                _callbacks.Add(callback);
            }

            public void SetFixedSize(int width, int height) {
                if (width == _fixedWidth && height == _fixedHeight) {
                    return;
                }
                _fixedWidth = width;
                _fixedHeight = height;
                if (_hasSurface) {
                    Changed();
                }
            }

            /// <summary>
            /// Keeping the screen on changes nothing on this host.
            /// </summary>
            public void SetKeepScreenOn(bool screenOn) {
            }

            internal void Create() {
                if (_hasSurface) {
                    return;
                }
                _hasSurface = true;
                foreach (var callback in _callbacks.ToArray()) {
                    callback.SurfaceCreated(this);
                }
                Changed();
            }

            internal void Destroy() {
                if (!_hasSurface) {
                    return;
                }
                _hasSurface = false;
                foreach (var callback in _callbacks.ToArray()) {
                    callback.SurfaceDestroyed(this);
                }
            }

            private void Changed() {
                var width = _fixedWidth >= 0 ? _fixedWidth : _view.Width;
                var height = _fixedHeight >= 0 ? _fixedHeight : _view.Height;
                foreach (var callback in _callbacks.ToArray()) {
                    callback.SurfaceChanged(this, Android.Graphics.Format.Rgb565, width, height);
                }
            }
        }
    }

    public interface ISurfaceHolder {
        void AddCallback(ISurfaceHolderCallback callback);

        void SetFixedSize(int width, int height);

        void SetKeepScreenOn(bool screenOn);
    }

    public interface ISurfaceHolderCallback {
        void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height);

        void SurfaceCreated(ISurfaceHolder holder);

        void SurfaceDestroyed(ISurfaceHolder holder);
    }
}
