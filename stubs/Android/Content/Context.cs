// Stands in for Android.Content.Context: what an activity or the application context answers about the app and
// the device. The package is the app's (see Application); the external files folder is a folder of this machine's
// user data ($XDG_DATA_HOME, else ~/.local/share) named after the package; the assets are the files beside the
// app (where the game's content is, as in the APK's assets); the system services are those the app asks for.
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content {
    public abstract class Context : Java.Lang.Object {
        public const string ActivityService = "activity";
        public const string VibratorService = "vibrator";
        public const string UiModeService = "uimode";

        private static readonly Vibrator DeviceVibrator = new Vibrator();
        private static readonly AssetManager AppAssets = new AssetManager(AppContext.BaseDirectory);

        public string PackageName => Application.Metadata("ApplicationId");

        public PackageManager PackageManager => new PackageManager();

        public Context ApplicationContext => Application.Context;

        public ContentResolver ContentResolver => new ContentResolver();

        public AssetManager Assets => AppAssets;

        public Resources Resources => new Resources();

        /// <summary>
        /// The service of that name, or null for one this device does not have (as Android answers).
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) {
            switch (name) {
                case ActivityService:
                    return new ActivityManager();
                case VibratorService:
                    return DeviceVibrator;
                case UiModeService:
                    return new UiModeManager();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The app's own files folder; on this host the same folder as the external one.
        /// </summary>
        public Java.IO.File FilesDir => GetExternalFilesDir(null);

        public Java.IO.File GetExternalFilesDir(string type) {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                PackageName, "files");
            if (type != null) {
                folder = Path.Combine(folder, type);
            }
            Directory.CreateDirectory(folder);
            return new Java.IO.File(folder);
        }

        public virtual void StartActivity(Intent intent) {
            if (Stubs.ActivityHost.Current == null) {
                throw new ActivityNotFoundException("No activity manager is running to start " + intent.Component?.ClassName);
            }
            Stubs.ActivityHost.Current.StartActivity(intent);
        }
    }

    public class ComponentName : Java.Lang.Object {
        public ComponentName(string pkg, string cls) {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException {
        public ActivityNotFoundException(string message) : base(message) {
        }
    }

    /// <summary>
    /// No content provider is installed on this host besides the app, which has none, so a query finds no provider
    /// and answers null, as Android does for an unknown authority.
    /// </summary>
    public class ContentResolver : Java.Lang.Object {
        internal ContentResolver() {
        }

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) {
            return null;
        }
    }
}
