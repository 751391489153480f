// Stands in for MAUI Essentials' Android AppInfo: the app's package id, name and versions, read as
// Android.Content.PM.PackageManager reads them, from what the app's build put into its assembly (AssemblyMetadata
// "ApplicationId", "ApplicationTitle" or else the assembly's title, "ApplicationDisplayVersion",
// "ApplicationVersion"), as Android reads the manifest.
using System;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;

namespace Stubs.Maui {
    internal sealed class HostAppInfo : IAppInfo {
        public string PackageName => Android.App.Application.Metadata("ApplicationId");

        public string Name {
            get {
                return Android.App.Application.Metadata("ApplicationTitle")
                    ?? Essentials.App?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title
                    ?? Essentials.App?.GetName().Name;
            }
        }

        public string VersionString => Android.App.Application.Metadata("ApplicationDisplayVersion");

        /// <summary>
        /// The display version as a Version, as MAUI parses it (a single number gets ".0").
        /// </summary>
        public Version Version {
            get {
                var text = VersionString ?? "0";
                if (!text.Contains('.')) {
                    text += ".0";
                }
                return Version.TryParse(text, out var version) ? version : new Version(0, 0);
            }
        }

        public string BuildString => Android.App.Application.Metadata("ApplicationVersion");

        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        /// <summary>
        /// Android opens the app's page in the system settings; there is no settings app here.
        /// </summary>
        public void ShowSettingsUI() {
            Essentials.Host.WriteLine("host: settings page of {0} asked for (no settings app on this host)", PackageName);
        }
    }
}
