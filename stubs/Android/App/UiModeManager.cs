// Stands in for Android.App.UiModeManager (Context.UiModeService): the device's mode, a television or a normal one
// (phone, tablet), as the host was told (--device).
using Android.Content.Res;

namespace Android.App {
    public class UiModeManager : Java.Lang.Object {
        internal UiModeManager() {
        }

        public UiMode CurrentModeType => Stubs.HostDevice.Kind == "tv" ? UiMode.TypeTelevision : UiMode.TypeNormal;
    }
}
