// Stands in for Android.Content.Intent: what to start (a component, or an action and data for the intent filters),
// with flags and string extras. The host program makes one from its command line as `am start` does.
using System;
using Android.OS;

namespace Android.Content {
    public class Intent : Java.Lang.Object {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryLeanbackLauncher = "android.intent.category.LEANBACK_LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private Bundle _extras;

        public Intent() {
        }

        public Intent(string action, Android.Net.Uri uri) {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type) {
            Component = new ComponentName(packageContext.PackageName, type.FullName);
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; }

        public ComponentName Component { get; private set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>
        /// A copy of the extras, or null when there are none.
        /// </summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Intent SetAction(string action) {
            Action = action;
            return this;
        }

        public Intent SetComponent(ComponentName component) {
            Component = component;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags) {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) {
            _extras ??= new Bundle();
            _extras.PutString(name, value);
            return this;
        }
    }

    [Flags]
    public enum ActivityFlags {
        ReorderToFront = 0x20000
    }
}
