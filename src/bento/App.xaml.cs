/*
 * MAUI application root: forces the dark theme, shows AppShell as the main page, and hooks window
 * lifecycle events so that each is logged and focus and stop changes reach Controller.Instance.
 */
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace bento;

public partial class App : Application
{
    static Logger Logger = LogManager.GetLogger("App");

    public App()
    {
        UserAppTheme = AppTheme.Dark;

        InitializeComponent();

        MainPage = new AppShell();
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        Window window = base.CreateWindow(activationState);

        window.Created += (sender, args) =>
        {
            Logger.Info("Window event : Created   : {0}", args);
        };

        // Activated and Deactivated report focus gained and lost to the controller as true and
        // false.
        window.Activated += (sender, args) =>
        {
            Logger.Info("Window event : Activated   : {0}", args);
            Controller.Instance.OnApplicationFocus(true);
        };

        window.Deactivated += (sender, args) =>
        {
            Logger.Info("Window event : Deactivated   : {0}", args);
            Controller.Instance.OnApplicationFocus(false);
        };

        // Stopped, raised when the window is no longer visible, triggers the controller's quit
        // handling; Resumed, Destroying and Backgrounding only log.
        window.Stopped += (sender, args) =>
        {
            Logger.Info("Window event : Stopped   : {0}", args);
            Controller.Instance.OnApplicationQuit();
        };

        window.Resumed += (sender, args) =>
        {
            Logger.Info("Window event : Resumed   : {0}", args);
        };

        window.Destroying += (sender, args) =>
        {
            Logger.Info("Window event : Destroying   : {0}", args);
        };

        window.Backgrounding += (sender, args) =>
        {
            Logger.Info("Window event : Backgrounding   : {0}", args);
        };

        return window;
    }
}
