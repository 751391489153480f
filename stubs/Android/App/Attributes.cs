// Stands in for the manifest attributes of .NET for Android: [Application], [Activity] and [IntentFilter], with the
// properties the app sets. The host reads them: the class marked [Application] is created when the app's process
// starts, MainLauncher picks the activity started by default, LaunchMode says whether a start reuses a running
// instance, the intent filters say which activity an intent without a component opens.
using System;
using Android.Content.PM;

namespace Android.App {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute {
        public string Name { get; set; }

        public string Theme { get; set; }

        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public bool AlwaysRetainTaskState { get; set; }

        public bool Exported { get; set; }

        public bool NoHistory { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute {
        public IntentFilterAttribute(string[] actions) {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }

        public string DataHost { get; set; }

        public bool AutoVerify { get; set; }
    }
}
