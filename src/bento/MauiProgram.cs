/*
 * Builds the MAUI app at startup: install NLog logging, let BentoProgram build the app, then
 * compute the screen scale.
 */
using banditoth.MAUI.DeviceId;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Hosting;
using Application = Microsoft.Maui.Controls.Application;

namespace bento
{
    public static class MauiProgram
    {
        // Get the maui app builder and do initialization
        public static MauiApp CreateMauiApp()
        {
            // Must come first, because the logger below and the unhandled-exception handler both
            // come from LogManager.
            LogManager.LogManagr = new NLogManager(true);
            var Logger = LogManager.GetLogger("MauiProgram");
            var mauiApp = BentoProgram.Init(Logger);
            BentoProgram.ComputeScale(325, Logger);
            Logger.Info("Computed scale : {0}", BentoProgram.Scale);
            return mauiApp;
        }

    }
}
