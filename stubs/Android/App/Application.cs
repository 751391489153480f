// Stands in for Android.App.Application: the app's process-wide context (Application.Context). When the app's
// process starts (see Stubs.AppProcess), the class the app marks [Application] is created and its OnCreate runs,
// before any activity, as on a device; without one, a plain Application is the context. The app's package id and
// version are what its build put into its assembly (AssemblyMetadata "ApplicationId", "ApplicationDisplayVersion",
// "ApplicationVersion"), as Android reads them from the manifest. Activities report their lifecycle to the
// callbacks registered here from their base lifecycle methods, as Android's do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.OS;
using Android.Runtime;

namespace Android.App {
    public class Application : Android.Content.Context {
        private static readonly object Lock = new object();
        private static Assembly _appAssembly;
        private static Application _context;
        private static readonly List<IActivityLifecycleCallbacks> LifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        protected Application() {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) {
        }

        /// <summary>
        /// Called once when the app's process starts, before any activity is created.
        /// </summary>
        public virtual void OnCreate() {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) {
            lock (Lock) {
                LifecycleCallbacks.Add(callback);
            }
        }

        public static Android.Content.Context Context {
            get {
                lock (Lock) {
                    return _context ??= new Application();
                }
            }
        }

        /// <summary>
        /// The app's process starts: the app is known, and its [Application] class (if any) is created and runs
        /// OnCreate.
        /// </summary>
        internal static void ProcessStarted(Assembly app) {
            lock (Lock) {
                _appAssembly = app;
            }
            var type = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            if (type == null) {
                return;
            }
            var withHandle = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            var application = (Application) (withHandle != null
                ? withHandle.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                : Activator.CreateInstance(type, true));
            lock (Lock) {
                _context = application;
            }
            application.OnCreate();
        }

        internal static void DispatchLifecycle(Action<IActivityLifecycleCallbacks> call) {
            IActivityLifecycleCallbacks[] callbacks;
            lock (Lock) {
                callbacks = LifecycleCallbacks.ToArray();
            }
            foreach (var callback in callbacks) {
                call(callback);
            }
        }

        internal static void ActivityCreated(Activity activity) {
            lock (Lock) {
                _appAssembly ??= activity.GetType().Assembly;
            }
        }

        /// <summary>
        /// A value the app's build put into its assembly.
        /// </summary>
        internal static string Metadata(string key) {
            Assembly app;
            lock (Lock) {
                app = _appAssembly;
            }
            if (app == null) {
                throw new InvalidOperationException("No activity has been created yet, so there is no app to read " + key + " from");
            }
            return app.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;
        }

        public interface IActivityLifecycleCallbacks {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityStarted(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityStopped(Activity activity);

            void OnActivityDestroyed(Activity activity);
        }
    }
}
