// Stands in for the device this app runs on: what kind it is, how big its screen is and how dense. The host program
// sets it from its command line (--device, --screen); the Android stand-ins report it (UiModeManager, Configuration,
// the size of an activity's content), and so do the device services handed to MAUI (Stubs.Maui.Essentials).
namespace Stubs {
    public static class HostDevice {
        private static double? _density;

        /// <summary>
        /// "phone", "tablet" or "tv".
        /// </summary>
        public static string Kind { get; set; } = "tv";

        /// <summary>
        /// The screen in pixels; by default a 1080p television's.
        /// </summary>
        public static int ScreenWidth { get; set; } = 1920;

        public static int ScreenHeight { get; set; } = 1080;

        /// <summary>
        /// Pixels per density-independent pixel, as the kind of device usually has (a television xhdpi, a phone
        /// xxhdpi, a tablet hdpi), unless set.
        /// </summary>
        public static double Density {
            get => _density ?? (Kind == "phone" ? 2.625 : Kind == "tablet" ? 1.5 : 2.0);
            set => _density = value;
        }
    }
}
