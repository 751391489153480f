using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace bento
{
    [Activity(Label = "BentoGameActivity", AlwaysRetainTaskState = true, Exported = false, LaunchMode = LaunchMode.SingleInstance, ScreenOrientation = ScreenOrientation.Landscape, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden)]
    public class BentoGameActivity : game.AndroidGameActivity
    {

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Goes ahead only when the intent action equals PeltaNor.Application.Identifier;
            // any other start finishes this activity and quits the app.
            if (PeltaNor.Application.Identifier != Intent.Action)
            {
                Finish();
                // Uses Application.Current, so it expects the MAUI app to be running already.
                Microsoft.Maui.Controls.Application.Current.Quit();
            }
            else
            {
                base.OnCreate(savedInstanceState);
            }
        }
    }
}
