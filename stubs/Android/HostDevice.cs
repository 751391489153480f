// Stands in for the device this app runs on: what kind it is and how big its screen is. The host program sets it
// from its command line (--device, --screen); the Android stand-ins report it (UiModeManager, Configuration, the
// size of an activity's content).
namespace Stubs {
    public static class HostDevice {
        /// <summary>
        /// "phone", "tablet" or "tv".
        /// </summary>
        public static string Kind { get; set; } = "tv";

        /// <summary>
        /// The screen in pixels; by default a 1080p television's.
        /// </summary>
        public static int ScreenWidth { get; set; } = 1920;

        public static int ScreenHeight { get; set; } = 1080;
    }
}
