// Stands in for what Android does when it starts the app's process, before the first activity: the main thread
// gets its synchronization context (Android.App.SyncContext), the device's services are ready for MAUI Essentials
// to ask (app info, device info, display, preferences, launcher, web authenticator: see Stubs.Maui.Essentials),
// and the app's [Application] class is created and runs OnCreate (for a MAUI app, MauiApplication: the MAUI app is
// made there). The host program calls Start on its main thread once its activity manager is plugged in.
using System.Reflection;
using System.Threading;

namespace Stubs {
    public static class AppProcess {
        public static void Start(Assembly app) {
            SynchronizationContext.SetSynchronizationContext(new Android.App.SyncContext());
            Maui.Essentials.Install(app);
            Android.App.Application.ProcessStarted(app);
        }
    }
}
