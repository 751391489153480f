/*
 * Sorts the device into TV, tablet or phone from Android's UI mode and screen-size class, and
 * opens web pages through a view intent started from the game activity.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using game.logger;

namespace game.util;

/// <summary>
/// Kind of device the game runs on, as the system reports it.
/// </summary>
public static class OSUtil
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(OSUtil));

    /// <summary>
    /// Opens the page in the device's browser.
    /// </summary>
    public static void OpenWebpage(string url)
    {
        try
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            // A failure to start the activity is logged and not rethrown.
            AndroidGameActivity.INSTANCE.StartActivity(intent);
        }
        catch (System.Exception e)
        {
            Logger.Error(e, "Error while opening web page : {0}", url);
        }
    }

    public static bool IsTV()
    {
        var uiModeManager = Application.Context.GetSystemService(Context.UiModeService) as UiModeManager;
        // A missing UI mode service counts as not a TV.
        return uiModeManager != null && uiModeManager.CurrentModeType == UiMode.TypeTelevision;
    }

    public static bool IsTablet()
    {
        // The mask keeps only the size bits of the screen layout; large or extra-large counts as a
        // tablet, unless the device is a TV.
        return !IsTV() && (Application.Context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) >= ScreenLayout.SizeLarge;
    }

    public static bool IsPhone()
    {
        // A phone is whatever is neither a TV nor a tablet.
        return !IsTV() && !IsTablet();
    }
}
