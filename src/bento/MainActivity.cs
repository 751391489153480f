/*
 * Serves as the app's launcher activity. It can be started from the phone or TV launcher, or from
 * a view link with a custom scheme and the host "open". The constructor publishes itself as the
 * static Instance. OnCreate then turns the window into an always-on, full-screen, sticky-immersive
 * landscape view.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Microsoft.Maui;

namespace bento;

[Activity(Name = "bento.MainActivity", Theme = "@style/Maui.SplashTheme", MainLauncher = true, AlwaysRetainTaskState = true, Exported = true, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.Landscape, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
[IntentFilter(new[] { Android.Content.Intent.ActionMain },
    Categories = new[] { Android.Content.Intent.CategoryLauncher, Android.Content.Intent.CategoryLeanbackLauncher })]
[IntentFilter(new[] { Android.Content.Intent.ActionView },
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataScheme = "crgvynb10l6hirtkxlhuwlh0",
    DataHost = "open",
    AutoVerify = true)]

public class MainActivity : MauiAppCompatActivity
{
    // Set on every construction, so it holds the most recently created activity.
    public static MainActivity Instance { get; private set; }

    public MainActivity()
    {
        Instance = this;
    }


    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Keep the screen awake
        Window.AddFlags(WindowManagerFlags.KeepScreenOn);

        // Hide status bar
        Window.AddFlags(WindowManagerFlags.Fullscreen);
        // Clearing ForceNotFullscreen stops that flag from overriding the Fullscreen flag added
        // just above.
        Window.ClearFlags(WindowManagerFlags.ForceNotFullscreen);

        SystemUiFlags flags =
            SystemUiFlags.HideNavigation | // hide navigation bar
            SystemUiFlags.Immersive |
            SystemUiFlags.ImmersiveSticky | // immersive mode, bars come back only briefly on user swipe
            SystemUiFlags.Fullscreen; // hide status bar

        // Assignment replaces any visibility flags set earlier on the decor view instead of adding
        // to them.
        Window.DecorView.SystemUiVisibility = flags;

        // Force Landscape
        RequestedOrientation = ScreenOrientation.Landscape;
    }
}
