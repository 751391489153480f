/*
 * Receives the browser redirect that ends a web sign-in: view intents with CALLBACK_SCHEME and
 * host "auth" land here, and the MAUI base class hands the result to the waiting WebAuthenticator
 * call.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace bento;


/// <summary>
/// NoHistory keeps it off the back stack once finished.
/// </summary>
[Activity(
    NoHistory = true,
    LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
    Exported = true,
    ScreenOrientation = ScreenOrientation.Landscape,
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
[IntentFilter([Android.Content.Intent.ActionView],
    Categories = ["android.intent.category.DEFAULT", "android.intent.category.BROWSABLE"],
    DataScheme = CALLBACK_SCHEME,
    DataHost = "auth")]
public class WebAuthenticationCallbackActivity : Microsoft.Maui.Authentication.WebAuthenticatorCallbackActivity
{
    public const string CALLBACK_SCHEME = "crcrynb10l6hirtkxlhuwlh0";
}
