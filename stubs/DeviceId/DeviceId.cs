// Stands in for the banditoth.MAUI.DeviceId plug-in: the device's id for this app, as Android's ANDROID_ID is (one
// per device and app signer). Here it is made from this machine's id (/etc/machine-id) and the app's package id, so
// it stays the same across runs; a machine without one gets a random id, kept in the app's data folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace banditoth.MAUI.DeviceId {
    public interface IDeviceIdProvider {
        string GetDeviceId();
    }

    public class DeviceIdProvider : IDeviceIdProvider {
        private const string MachineIdFile = "/etc/machine-id";

        public string GetDeviceId() {
            var package = Android.App.Application.Context.PackageName;
            string machine = null;
            if (File.Exists(MachineIdFile)) {
                machine = File.ReadAllText(MachineIdFile).Trim();
            }
            if (string.IsNullOrEmpty(machine)) {
                var file = Path.Combine(Stubs.Maui.Essentials.DataFolder, "device_id");
                if (!File.Exists(file)) {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                }
                machine = File.ReadAllText(file).Trim();
            }
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(machine + "/" + package));
            return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
        }
    }

    public static class DeviceIdProviderExtensions {
        public static MauiAppBuilder ConfigureDeviceIdProvider(this MauiAppBuilder builder) {
            builder.Services.AddSingleton<IDeviceIdProvider, DeviceIdProvider>();
            return builder;
        }
    }
}
