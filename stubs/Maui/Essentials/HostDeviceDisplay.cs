// Stands in for MAUI Essentials' Android DeviceDisplay: the device's screen as the host was told (--screen, and the
// density of its kind of device, see Stubs.HostDevice), at 60 Hz, turned as its sides say (a landscape screen of a
// phone or tablet is turned a quarter). It never changes while the app runs, so MainDisplayInfoChanged is never
// raised. Keeping the screen on is kept and changes nothing.
using System;
using Microsoft.Maui.Devices;

namespace Stubs.Maui {
    internal sealed class HostDeviceDisplay : IDeviceDisplay {
        public bool KeepScreenOn { get; set; }

        public DisplayInfo MainDisplayInfo {
            get {
                var landscape = HostDevice.ScreenWidth >= HostDevice.ScreenHeight;
                var naturallyLandscape = HostDevice.Kind == "tv";
                return new DisplayInfo(HostDevice.ScreenWidth, HostDevice.ScreenHeight, HostDevice.Density,
                    landscape ? DisplayOrientation.Landscape : DisplayOrientation.Portrait,
                    landscape == naturallyLandscape ? DisplayRotation.Rotation0 : DisplayRotation.Rotation90, 60f);
            }
        }

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged {
            add {
            }
            remove {
            }
        }
    }
}
