// Stands in for Android.Content.PM: the package manager, which knows one package on this host, the app's own (its
// id and versions read from the app's assembly, see Android.App.Application), and the manifest enums the app uses.
using System;

namespace Android.Content.PM {
    public class PackageManager : Java.Lang.Object {
        internal PackageManager() {
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) {
            if (packageName != Android.App.Application.Metadata("ApplicationId")) {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo(Android.App.Application.Metadata("ApplicationDisplayVersion"),
                int.Parse(Android.App.Application.Metadata("ApplicationVersion") ?? "0"));
        }

        public class NameNotFoundException : Java.Lang.Throwable {
            public NameNotFoundException(string name) : base(name) {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object {
        internal PackageInfo(string versionName, int versionCode) {
            VersionName = versionName;
            VersionCode = versionCode;
        }

        public string VersionName { get; }

        public int VersionCode { get; }
    }

    public enum LaunchMode {
        SingleTop = 1,
        SingleInstance = 3
    }

    public enum ScreenOrientation {
        Landscape = 0
    }

    [Flags]
    public enum ConfigChanges {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}
