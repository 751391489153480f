// Stands in for MAUI's Android MauiAppCompatActivity: the activity that shows the MAUI app. Its OnCreate makes the
// app's window, as MAUI's does (IApplication.CreateWindow with an activation state), and the activity's lifecycle
// raises the window's events as MAUI's Android lifecycle does: Created after the first start (OnPostCreate),
// Activated on resume, Deactivated on pause, Stopped on stop, Resumed on restart, Destroying on destroy. There is
// no view to show: the window's pages live headless (with handlers that show alerts, see Stubs.Maui.HostAlerts),
// and Shell shows them as it navigates.
using Android.OS;

namespace Microsoft.Maui {
    public class MauiAppCompatActivity : Android.App.Activity {
        private IWindow _window;
        private bool _created;

        protected internal override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            var application = MauiApplication.Current?.Application;
            if (application == null) {
                throw new System.InvalidOperationException("The MAUI app has not been made: the app's MauiApplication did not start");
            }
            _window = application.CreateWindow(new ActivationState(new MauiContext(MauiApplication.Current.Services)));
            if (_window is Microsoft.Maui.Controls.Window window) {
                Stubs.Maui.HostAlerts.Attach(window, MauiApplication.Current.Services);
            }
        }

        protected internal override void OnStart() {
            base.OnStart();
            if (!_created) {
                _created = true;
                _window?.Created();
            }
        }

        protected internal override void OnRestart() {
            base.OnRestart();
            _window?.Resumed();
        }

        protected internal override void OnResume() {
            base.OnResume();
            _window?.Activated();
        }

        protected internal override void OnPause() {
            base.OnPause();
            _window?.Deactivated();
        }

        protected internal override void OnStop() {
            base.OnStop();
            _window?.Stopped();
        }

        protected internal override void OnDestroy() {
            base.OnDestroy();
            _window?.Destroying();
        }
    }
}
