// Stands in for Android.Content.Res.Resources and Configuration: the device's configuration, of which the app
// reads the screen size class and the UI mode type. A phone has a normal screen, a tablet a large one; a TV's
// 1080p screen at its density is large too (Android sets large from 640x480 dp).
using System;

namespace Android.Content.Res {
    public class Resources : Java.Lang.Object {
        internal Resources() {
        }

        public Configuration Configuration => new Configuration();
    }

    public class Configuration : Java.Lang.Object {
        internal Configuration() {
        }

        public ScreenLayout ScreenLayout => Stubs.HostDevice.Kind == "phone" ? ScreenLayout.SizeNormal : ScreenLayout.SizeLarge;
    }

    [Flags]
    public enum ScreenLayout {
        SizeNormal = 2,
        SizeLarge = 3,
        SizeMask = 15
    }

    [Flags]
    public enum UiMode {
        TypeNormal = 1,
        TypeTelevision = 4
    }
}
