// Stands in for Android.App.Activity (and its ActionBar): the screen the app's activities derive from. The host
// program creates it, gives it its Intent and runs its lifecycle through Instrumentation; its base lifecycle
// methods tell the application's lifecycle callbacks, as Android's do; its window holds the views the app adds,
// sized to the device's screen.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App {
    public class Activity : Context {
        private readonly Window _window;

        public Activity() {
            Application.ActivityCreated(this);
            _window = new Window(this);
        }

        public Intent Intent { get; set; }

        public Window Window => _window;

        /// <summary>
        /// Windows on this host have no title bar, so there is no action bar either.
        /// </summary>
        public ActionBar ActionBar => null;

        public ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>
        /// Set once Finish has been called; the host then pauses, stops and destroys the activity.
        /// </summary>
        public bool IsFinishing { get; private set; }

        /// <summary>
        /// The only feature asked for is NoTitle, which windows on this host always have.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) {
            return true;
        }

        public virtual void SetContentView(View view) {
            _window.Content.RemoveAllViews();
            if (view != null) {
                _window.Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            }
        }

        public void AddContentView(View view, ViewGroup.LayoutParams @params) {
            _window.Content.AddView(view, @params);
        }

        public virtual void Finish() {
            MarkFinishing();
        }

        /// <summary>
        /// Finishing as the system does it (its window was closed), without the app's own Finish.
        /// </summary>
        internal void MarkFinishing() {
            if (IsFinishing) {
                return;
            }
            IsFinishing = true;
            Stubs.ActivityHost.Current?.Finish(this);
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) {
            Application.DispatchLifecycle(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected internal virtual void OnStart() {
            Application.DispatchLifecycle(c => c.OnActivityStarted(this));
        }

        protected internal virtual void OnRestart() {
        }

        protected internal virtual void OnResume() {
            Application.DispatchLifecycle(c => c.OnActivityResumed(this));
        }

        protected internal virtual void OnPause() {
            Application.DispatchLifecycle(c => c.OnActivityPaused(this));
        }

        protected internal virtual void OnStop() {
            Application.DispatchLifecycle(c => c.OnActivityStopped(this));
        }

        protected internal virtual void OnDestroy() {
            Application.DispatchLifecycle(c => c.OnActivityDestroyed(this));
        }
    }

    public abstract class ActionBar : Java.Lang.Object {
        public abstract void Hide();
    }
}
