// Stands in for Android.App.Instrumentation: how the system calls an activity's lifecycle methods. The host program
// calls these; the activity's window becomes visible after OnStart and hidden after OnStop, which creates and
// destroys the surfaces of the SurfaceViews in it, as on a device.
using Android.OS;

namespace Android.App {
    public class Instrumentation {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) {
            activity.OnCreate(icicle);
        }

        public void CallActivityOnStart(Activity activity) {
            activity.OnStart();
            activity.Window.SetVisible(true);
        }

        public void CallActivityOnRestart(Activity activity) {
            activity.OnRestart();
        }

        public void CallActivityOnResume(Activity activity) {
            activity.OnResume();
        }

        public void CallActivityOnPause(Activity activity) {
            activity.OnPause();
        }

        public void CallActivityOnStop(Activity activity) {
            activity.OnStop();
            activity.Window.SetVisible(false);
        }

        public void CallActivityOnDestroy(Activity activity) {
            activity.OnDestroy();
        }
    }
}
