// Stands in for MAUI Essentials' Android DeviceInfo: the device, as the host was told (--device): an Android device
// of that kind, a virtual one, named after this machine.
using System;
using Microsoft.Maui.Devices;

namespace Stubs.Maui {
    internal sealed class HostDeviceInfo : IDeviceInfo {
        public string Model => "host " + HostDevice.Kind;

        public string Manufacturer => "stubs";

        public string Name => Environment.MachineName;

        /// <summary>
        /// The Android version the stand-ins behave as.
        /// </summary>
        public string VersionString => "14";

        public Version Version => new Version(14, 0);

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom {
            get {
                switch (HostDevice.Kind) {
                    case "phone":
                        return DeviceIdiom.Phone;
                    case "tablet":
                        return DeviceIdiom.Tablet;
                    default:
                        return DeviceIdiom.TV;
                }
            }
        }

        public DeviceType DeviceType => DeviceType.Virtual;
    }
}
