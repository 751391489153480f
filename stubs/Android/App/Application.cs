// Stands in for Android.App.Application: the app's process-wide context (Application.Context). The app is the one
// whose activity was created first; its package id and version are what its build put into its assembly
// (AssemblyMetadata "ApplicationId", "ApplicationDisplayVersion", "ApplicationVersion"), as Android reads them from
// the manifest.
using System;
using System.Linq;
using System.Reflection;

namespace Android.App {
    public class Application : Android.Content.Context {
        private static readonly object Lock = new object();
        private static Assembly _appAssembly;
        private static Application _context;

        protected Application() {
        }

        public static Android.Content.Context Context {
            get {
                lock (Lock) {
                    return _context ??= new Application();
                }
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
    }
}
