// Stands in for the Android side of MAUI Essentials: the device services Essentials asks a phone for (app info,
// device info, display, preferences, launcher, web authenticator). MAUI's plain net10.0 build has none (each throws
// "not implemented in reference assembly"), so the host hands these to Essentials through Essentials' own internal
// SetCurrent/SetDefault, before any activity is created (see Stubs.AppProcess).
using System;
using System.IO;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Stubs.Maui {
    public static class Essentials {
        private static readonly object Lock = new object();
        private static TextWriter _host;

        /// <summary>
        /// The host's standard output: the app redirects Console into its own log.
        /// </summary>
        internal static TextWriter Host {
            get {
                lock (Lock) {
                    return _host ??= TextWriter.Synchronized(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
                }
            }
        }

        internal static Assembly App { get; private set; }

        public static void Install(Assembly app) {
            App = app;
            Hand(typeof(AppInfo), "SetCurrent", new HostAppInfo());
            Hand(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
            Hand(typeof(DeviceDisplay), "SetCurrent", new HostDeviceDisplay());
            Hand(typeof(Preferences), "SetDefault", new FilePreferences());
            Hand(typeof(Launcher), "SetDefault", new HostLauncher());
            Hand(typeof(WebAuthenticator), "SetDefault", HostWebAuthenticator.Default);
        }

        private static void Hand(Type essential, string setter, object implementation) {
            var method = essential.GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            if (method == null) {
                throw new MissingMethodException(essential.FullName, setter);
            }
            method.Invoke(null, new[] { implementation });
        }

        /// <summary>
        /// The folder of the app's private data, as Android's /data/data/PACKAGE: a folder of this machine's user
        /// data named after the package (beside the external files folder of Android.Content.Context).
        /// </summary>
        internal static string DataFolder {
            get {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                    Android.App.Application.Context.PackageName);
            }
        }
    }
}
