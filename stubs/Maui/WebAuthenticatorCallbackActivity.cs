// Stands in for MAUI's Android WebAuthenticatorCallbackActivity: the activity the app derives to receive the
// sign-in callback URI (its intent filter names the scheme). Started with that URI as its intent's data, it ends the
// waiting sign-in with it (see Stubs.Maui.HostWebAuthenticator) and finishes.
using Android.OS;

namespace Microsoft.Maui.Authentication {
    public abstract class WebAuthenticatorCallbackActivity : Android.App.Activity {
        protected internal override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            Stubs.Maui.HostWebAuthenticator.Default.OnCallback(Intent?.Data);
            Finish();
        }
    }
}
