// Stands in for Android.Views.Window: an activity's window. Its decor view is the root of the activity's views
// (the content frame), as large as the device's screen. It is visible between the activity's OnStart and OnStop.
// Its flags and features change nothing here: the game draws in its own window, and no other window exists.
using System;

namespace Android.Views {
    public class Window : Java.Lang.Object {
        private readonly Android.Widget.FrameLayout _decor;

        internal Window(Android.Content.Context context) {
            _decor = new Android.Widget.FrameLayout(context);
            _decor.DispatchAttachedToWindow(this);
        }

        public View DecorView => _decor;

        internal Android.Widget.FrameLayout Content => _decor;

        internal bool Visible { get; private set; }

        public void AddFlags(WindowManagerFlags flags) {
        }

        public void ClearFlags(WindowManagerFlags flags) {
        }

        internal void SetVisible(bool visible) {
            if (Visible == visible) {
                return;
            }
            Visible = visible;
            _decor.DispatchWindowVisibilityChanged(visible);
        }
    }

    [Flags]
    public enum WindowManagerFlags {
        ForceNotFullscreen = 0x800,
        Fullscreen = 0x400,
        KeepScreenOn = 0x80
    }

    public enum WindowFeatures {
        NoTitle = 1
    }
}
