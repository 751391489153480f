/*
 * Holds the shared startup steps. Init writes a test entry at each level and routes unhandled
 * exceptions to the log. It then logs app, display and culture details and builds the MAUI app
 * with the App class, two Lato fonts and a device-id provider. ComputeScale is called separately
 * and derives the static Scale from the display's shorter side.
 */
using banditoth.MAUI.DeviceId;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Authentication;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Hosting;
using System;
using System.Globalization;
using System.Threading;

namespace bento
{
    /// <summary>
    /// Abstract class managing Maui app initialization.
    /// </summary>
    public abstract class BentoProgram
    {

        /// <summary>
        /// Scale factor to adapt to the screen size.
        /// </summary>
        public static float Scale = 1;

        /// <summary>
        /// Method to init everything as a maui app.
        /// </summary>
        /// <param name="logger">Logger used to display logs</param>
        /// <returns>MauiApp</returns>
        public static MauiApp Init(Logger logger)
        {
            #region testing logging
            logger.Error("Testing log : ERROR");
            logger.Info("Testing log : INFO");
            logger.Debug("Testing log : DEBUG");
            // Under the Debug-level rule that NLogManager installs, this Trace entry is not
            // written.
            logger.Trace("Testing log : TRACE");
            #endregion

            #region set up log for unhandled exception
            // The handler gets its own logger from LogManager when an exception arrives, so a log
            // manager must be set before then.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionTrapper;
            #endregion

            #region display useful info about the device and the app
            logger.Info("-----------------------");
            logger.Info("App info  : ");
            logger.Info("- name    : {0}", Microsoft.Maui.ApplicationModel.AppInfo.Current.Name);
            logger.Info("- package : {0}", Microsoft.Maui.ApplicationModel.AppInfo.Current.PackageName);
            logger.Info("- version : {0}", Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString);
            logger.Info("- build   : {0}", Microsoft.Maui.ApplicationModel.AppInfo.Current.BuildString);
            logger.Info("-----------------------");
            logger.Info("Display info  : ");
            logger.Info($"- Pixel size  : {DeviceDisplay.Current.MainDisplayInfo.Width}x{DeviceDisplay.Current.MainDisplayInfo.Height}");
            logger.Info($"- Density     : {DeviceDisplay.Current.MainDisplayInfo.Density}");
            logger.Info($"- Orientation : {DeviceDisplay.Current.MainDisplayInfo.Orientation}");
            logger.Info($"- Rotation    : {DeviceDisplay.Current.MainDisplayInfo.Rotation}");
            logger.Info($"- Refresh Rate: {DeviceDisplay.Current.MainDisplayInfo.RefreshRate}");
            logger.Info("-----------------------");
            var ci = Thread.CurrentThread.CurrentUICulture;
            logger.Info($"Current ui culture  : {ci}");
            // Each switch only changes this thread's UI culture, so menu_manage resolves from that
            // language's resources; the original culture is put back afterwards.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en");
            logger.Info($"Testing default culture {Thread.CurrentThread.CurrentUICulture} : {bento.Resources.Strings.AppResources.menu_manage}");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr");
            logger.Info($"Testing fr culture {Thread.CurrentThread.CurrentUICulture} : {bento.Resources.Strings.AppResources.menu_manage}");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de");
            logger.Info($"Testing de culture {Thread.CurrentThread.CurrentUICulture} : {bento.Resources.Strings.AppResources.menu_manage}");
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("ar");
            logger.Info($"Testing ar culture {Thread.CurrentThread.CurrentUICulture} : {bento.Resources.Strings.AppResources.menu_manage}");
            // Restoring matters because later resource lookups on this thread follow
            // CurrentUICulture.
            Thread.CurrentThread.CurrentUICulture = ci;
            logger.Info($"Back to original ui culture  : {ci}");
            logger.Info("-----------------------");
            #endregion

            var builder = MauiApp.CreateBuilder(true)
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    // The second argument is the alias the UI uses to refer to the font.
                    fonts.AddFont("Lato-Regular.ttf", "LatoRegular");
                    fonts.AddFont("Lato-Bold.ttf", "LatoBold");
                })
                .ConfigureDeviceIdProvider();

            return builder.Build();
        }

        /// <summary>
        /// Method handling unhandled exception.
        /// </summary>
        private static void UnhandledExceptionTrapper(object sender, UnhandledExceptionEventArgs e)
        {
            var tLogger = LogManager.GetLogger(typeof(MauiProgram));
            tLogger.Error("Global unhandled Exception occured ");
            // For an exception object, ToString includes its type, message and stack trace.
            tLogger.Error(e.ExceptionObject.ToString());
            tLogger.Error(e.ToString());
        }

        /// <summary>
        /// Method to evaluate the scale for the display, and set the <seealso cref="Scale"/> attribute.
        /// </summary>
        /// <param name="targetHeight">Targeted height</param>
        /// <param name="logger">Logger used to display logs</param>
        public static void ComputeScale(float targetHeight, Logger logger)
        {
            logger.Debug("Computing scale :");
            var tDisplayInfo = DeviceDisplay.Current.MainDisplayInfo;
            // Takes the shorter side in pixels, divides by density to get device-independent
            // units, then divides by the target height. Example: 1920x1080 at density 2 gives 1080
            // / 2 = 540, and 540 / 325 ≈ 1.66.
            Scale = (float)((tDisplayInfo.Height > tDisplayInfo.Width ? tDisplayInfo.Width : tDisplayInfo.Height) / tDisplayInfo.Density / targetHeight);
            logger.Debug(" > scale : {0}", Scale);
            if (Scale > 2)
            {
                // Only values above 2 are truncated to a whole number. Example: a 2160-pixel
                // shorter side at density 1 gives 2160 / 325 ≈ 6.65, stored as 6; values of 2 or
                // less keep their fraction.
                Scale = (int)Scale;
                logger.Debug(" > secured scale : {0}", Scale);
            }
        }
    }
}
