using Android.App;
using Android.Content;
using Android.Content.Res;

namespace game.util;

/// <summary>
/// Kind of device the game runs on, as the system reports it.
/// </summary>
public static class OSUtil
{
    public static bool IsTV()
    {
        var uiModeManager = Application.Context.GetSystemService(Context.UiModeService) as UiModeManager;
        return uiModeManager != null && uiModeManager.CurrentModeType == UiMode.TypeTelevision;
    }

    public static bool IsTablet()
    {
        return !IsTV() && (Application.Context.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) >= ScreenLayout.SizeLarge;
    }

    public static bool IsPhone()
    {
        return !IsTV() && !IsTablet();
    }
}
