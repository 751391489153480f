// Stands in for MAUI's Android Platform.CurrentActivity (Microsoft.Maui.ApplicationModel.Platform), which the plain
// net10.0 build lacks: the activity MAUI last saw created or resumed, forgotten when it is destroyed, as MAUI's
// ActivityStateManager keeps it from the application's activity lifecycle callbacks (registered when the
// MauiApplication starts). Added to Platform as a C# 14 static extension member.
using System.Collections.Generic;
using Android.App;
using Android.OS;

namespace Microsoft.Maui.ApplicationModel {
    public static class PlatformCurrentActivity {
        extension(Platform) {
            public static Activity CurrentActivity => ActivityStateManager.Default.CurrentActivity;
        }
    }

    internal sealed class ActivityStateManager : Android.App.Application.IActivityLifecycleCallbacks {
        private readonly object _lock = new object();
        private readonly List<Activity> _live = new List<Activity>();
        private Activity _current;
        private bool _registered;

        internal static ActivityStateManager Default { get; } = new ActivityStateManager();

        internal Activity CurrentActivity {
            get {
                lock (_lock) {
                    return _current;
                }
            }
        }

        /// <summary>
        /// The activities created and not yet destroyed, oldest first.
        /// </summary>
        internal IReadOnlyList<Activity> LiveActivities {
            get {
                lock (_lock) {
                    return _live.ToArray();
                }
            }
        }

        internal void Init(Android.App.Application application) {
            lock (_lock) {
                if (_registered) {
                    return;
                }
                _registered = true;
            }
            application.RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) {
            lock (_lock) {
                if (!_live.Contains(activity)) {
                    _live.Add(activity);
                }
                _current = activity;
            }
        }

        public void OnActivityStarted(Activity activity) {
        }

        public void OnActivityResumed(Activity activity) {
            lock (_lock) {
                _current = activity;
            }
        }

        public void OnActivityPaused(Activity activity) {
        }

        public void OnActivityStopped(Activity activity) {
        }

        public void OnActivityDestroyed(Activity activity) {
            lock (_lock) {
                _live.Remove(activity);
                if (_current == activity) {
                    _current = null;
                }
            }
        }
    }
}
