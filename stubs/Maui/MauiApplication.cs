// Stands in for MAUI's Android MauiApplication: the app's Android application class, created when the process
// starts (see Stubs.AppProcess). Its OnCreate does what MAUI's does, headless: it starts tracking the activities
// (Platform.CurrentActivity), makes the main thread's dispatcher (Stubs.Maui.HostDispatcherProvider), builds the app
// through CreateMauiApp(), takes its IApplication from the app's services (which makes the MAUI Application: its
// pages, here) and gives it its handler, whose Terminate (Application.Quit) finishes the app's activities, as
// MAUI's finishes the task on Android. Each page MAUI shows is written to the host's output
// ("host: MAUI page TYPE shown at ROUTE").
using System;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui {
    public abstract class MauiApplication : Android.App.Application {
        private static MauiApplication _current;

        /// <summary>
        /// The command Application.Quit sends to the application handler (a name MAUI keeps internal).
        /// </summary>
        private static readonly string TerminateCommandKey = (string) typeof(ApplicationHandler)
            .GetField("TerminateCommandKey", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static)?.GetValue(null) ?? "Terminate";

        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) {
            _current = this;
        }

        public static MauiApplication Current => _current;

        public IServiceProvider Services { get; private set; }

        public IApplication Application { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate() {
            ActivityStateManager.Default.Init(this);
            DispatcherProvider.SetCurrent(new Stubs.Maui.HostDispatcherProvider());

            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            var context = new MauiContext(Services);
            Application = Services.GetRequiredService<IApplication>();

            var commands = new CommandMapper<IApplication, ApplicationHandler>(ApplicationHandler.CommandMapper) {
                [TerminateCommandKey] = (handler, application, args) => Terminate()
            };
            var applicationHandler = new HostApplicationHandler(commands);
            applicationHandler.SetMauiContext(context);
            Application.Handler = applicationHandler;

            if (Application is Microsoft.Maui.Controls.Application controls) {
                controls.PageAppearing += (sender, page) => {
                    if (!(page is Microsoft.Maui.Controls.Shell)) {
                        var route = page.Parent is Microsoft.Maui.Controls.ShellContent content ? "//" + content.Route : "(no route)";
                        Stubs.Maui.Essentials.Host.WriteLine("host: MAUI page {0} shown at {1}", page.GetType().FullName, route);
                    }
                };
            }

            base.OnCreate();
        }

        /// <summary>
        /// As MAUI's Android Terminate: the current activity's task ends, that is every activity of the app (the
        /// process then ends with its last activity, see the host program).
        /// </summary>
        private static void Terminate() {
            if (ActivityStateManager.Default.CurrentActivity == null) {
                return;
            }
            Stubs.Maui.Essentials.Host.WriteLine("host: the app quits");
            foreach (var activity in ActivityStateManager.Default.LiveActivities.Reverse()) {
                if (!activity.IsFinishing) {
                    activity.Finish();
                }
            }
        }

        private sealed class HostApplicationHandler : ApplicationHandler {
            internal HostApplicationHandler(CommandMapper commandMapper) : base(ApplicationHandler.Mapper, commandMapper) {
            }

            /// <summary>
            /// On Android, the application handler's platform view is the Android application.
            /// </summary>
            protected override object CreatePlatformElement() {
                return Android.App.Application.Context;
            }
        }
    }
}
