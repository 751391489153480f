// Stands in for the system side of Android as the other stand-ins see it: the activity manager (starting and
// finishing activities) and the main thread's message loop. The host program plugs itself in here.
using System;
using Android.App;
using Android.Content;

namespace Stubs {
    public interface IActivityHost {
        /// <summary>
        /// Context.StartActivity: resolves the intent now (throwing ActivityNotFoundException as Android does) and
        /// starts or brings forward the activity later, on the main thread.
        /// </summary>
        void StartActivity(Intent intent);

        /// <summary>
        /// Activity.Finish, or the activity's game window was closed.
        /// </summary>
        void Finish(Activity activity);

        /// <summary>
        /// The activity's game window is shown and has (or has lost) the focus.
        /// </summary>
        void WindowFocusChanged(Activity activity, bool hasFocus);

        /// <summary>
        /// Runs an action on the main thread, after what it is doing now.
        /// </summary>
        void Post(Action action);

        /// <summary>
        /// Runs what was posted to the main thread; called between game frames while a game holds the main thread.
        /// </summary>
        void RunPending();
    }

    public static class ActivityHost {
        public static IActivityHost Current { get; set; }

        /// <summary>
        /// Runs the action on the main thread through the host, or at once when no host is plugged in.
        /// </summary>
        internal static void Post(Action action) {
            if (Current != null) {
                Current.Post(action);
            } else {
                action();
            }
        }
    }
}
