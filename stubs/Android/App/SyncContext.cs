// Stands in for Android.App.SyncContext: the synchronization context of the main (UI) thread, which posts to the
// main thread's message loop. .NET for Android installs it on the main thread, so an await started there continues
// there; the host installs it when the app's process starts (see Stubs.AppProcess).
using System.Threading;

namespace Android.App {
    public class SyncContext : SynchronizationContext {
        public override void Post(SendOrPostCallback d, object state) {
            Stubs.ActivityHost.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state) {
            if (SynchronizationContext.Current is SyncContext) {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim()) {
                Stubs.ActivityHost.Post(() => {
                    try {
                        d(state);
                    } finally {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() {
            return this;
        }
    }
}
