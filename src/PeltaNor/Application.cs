/*
 * Supplies Unity-style application details and two Android actions. The static fields read the
 * package name, version and build from MAUI's AppInfo when the class is first used. OpenURL first
 * tries MAUI's Launcher. If the launcher declines the URI or throws, it falls back to an Android
 * view intent started from bento.MainActivity.Instance. LaunchGame starts bento.BentoGameActivity
 * or brings an existing one forward.
 */
using System;
using Plugin.InAppBilling;
using UnityEngine;
using UnityEngine.Purchasing;
using Segment.Serialization;
using Logger = bento.Logger;
using LogManager = bento.LogManager;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Android.Content;

namespace PeltaNor
{
    public class Application
    {
        private static Logger Logger = LogManager.GetLogger("Application");

	    public static readonly string ProductName = "Yuppie Psycho";
		public static readonly string Identifier = AppInfo.Current.PackageName;
		public static readonly string Version = AppInfo.Current.Version.ToString();
		public static readonly string Build = AppInfo.Current.BuildString;

		/// <summary>
		/// Returns to the caller at the first await. Each attempt catches and logs its own
		/// exceptions.
		/// </summary>
		public static async void OpenURL( string uri )
		{
            Logger.Info("Opening URI : {0}",uri);
            try
            {
                if( await Launcher.Default.CanOpenAsync(uri) )
                {
				    await Launcher.Default.OpenAsync( uri );
				    // Returning here is what skips the intent fallback. Reaching the code below
				    // means the launcher declined the URI or threw.
				    return;
                }
                else
                { 
                    Logger.Warn("Opening URI not supported");
                } 
            }
            catch (Exception ex) 
            {
                Logger.Error(ex, "Error while opening URI : {0}", uri);
            }
            
            // test with intent
            try
            { 
		        var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri));
		        bento.MainActivity.Instance.StartActivity(intent);
	        }
            catch (Exception ex) 
            {
                Logger.Error(ex, "Error while opening web page : {0}", uri);
            }
        }

		public static void LaunchGame()
		{ 
			var aIntent = new Android.Content.Intent(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.ApplicationContext, typeof(bento.BentoGameActivity));
			// When no game.AndroidGameActivity instance exists, the intent's action is set to the
			// app's package identifier.
			if (game.AndroidGameActivity.INSTANCE == null)
			{
				aIntent.SetAction(Application.Identifier);
			}
			else
			{
				//redirect to existing activity instead of creating new activity
				aIntent.AddFlags(ActivityFlags.ReorderToFront);
			}
			Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(aIntent);
		}
	}
}
