// Stands in for MAUI Essentials' Android Launcher: opens a URI with the app that takes it (an ACTION_VIEW intent).
// The apps of this host are the app's own activities (their intent filters, see Host.Activities) and, outside it,
// a web browser and a store that only write down what they were asked to show: a web (http, https) or store
// (market) URI is answered as opened and written to the host's output as "host: open URI"; any other URI goes to
// the app's activity that filters it, and one nobody takes cannot be opened (CanOpenAsync false; OpenAsync throws
// ActivityNotFoundException, as on Android). Each URI handed outside is kept in Opened, in order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Microsoft.Maui.ApplicationModel;

namespace Stubs.Maui {
    public sealed class HostLauncher : ILauncher {
        private static readonly string[] OutsideSchemes = { "http", "https", "market" };
        private static readonly List<string> OpenedUris = new List<string>();

        /// <summary>
        /// The URIs handed to the browser or the store of this host, in order.
        /// </summary>
        public static IReadOnlyList<string> Opened {
            get {
                lock (OpenedUris) {
                    return OpenedUris.ToArray();
                }
            }
        }

        public Task<bool> CanOpenAsync(Uri uri) {
            return Task.FromResult(IsOutside(uri) || AppTakes(uri));
        }

        public Task<bool> OpenAsync(Uri uri) {
            if (IsOutside(uri)) {
                lock (OpenedUris) {
                    OpenedUris.Add(uri.OriginalString);
                }
                Essentials.Host.WriteLine("host: open {0}", uri.OriginalString);
                return Task.FromResult(true);
            }
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));
            Android.App.Application.Context.StartActivity(intent);
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request) {
            throw new ActivityNotFoundException("No Activity found to open the file " + request?.File?.FullPath);
        }

        public async Task<bool> TryOpenAsync(Uri uri) {
            if (!await CanOpenAsync(uri)) {
                return false;
            }
            return await OpenAsync(uri);
        }

        private static bool IsOutside(Uri uri) {
            return OutsideSchemes.Contains(uri.Scheme, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether one of the app's activities filters ACTION_VIEW of this URI's scheme (and host), as the package
        /// manager would answer.
        /// </summary>
        private static bool AppTakes(Uri uri) {
            var app = Essentials.App;
            if (app == null) {
                return false;
            }
            var data = Android.Net.Uri.Parse(uri.OriginalString);
            return app.GetTypes().Where(t => !t.IsAbstract && typeof(Activity).IsAssignableFrom(t))
                .SelectMany(t => t.GetCustomAttributes<IntentFilterAttribute>())
                .Any(f => f.Actions.Contains(Intent.ActionView) && f.DataScheme != null && f.DataScheme == data.Scheme
                    && (f.DataHost == null || f.DataHost == data.Host));
        }
    }
}
