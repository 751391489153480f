/*
 * Sends analytics events to Segment through one lazily created SegmentAPI instance. The private
 * constructor fills two lookup tables: one maps metadata enums to wire keys and the other maps
 * actions to event names. It then calls Start, which builds the static globalContextData, creates
 * the Segment client and registers ContextPlugin. Every Identify, Track, Screen and Group call
 * merges its properties with globalMetaData and a fresh timestamp. ContextPlugin then copies
 * locale, timezone and globalContextData into each event's context. When analyticsEnabled is false
 * the client is never created, and each call only logs at debug level; Group does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Segment.Analytics.Utilities;
using Segment.Serialization;
using UnityEngine;


using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Logger = bento.Logger;
using LogManager = bento.LogManager;

namespace PeltaNor.Analytics
{
    /// <summary>
    /// Runs as a Before plugin, so it enriches each event before later plugins see it. It reads
    /// SegmentAPI.globalContextData, which Start fills before this plugin is added.
    /// </summary>
    public class ContextPlugin : Segment.Analytics.Plugin
    {
        public override Segment.Analytics.PluginType type { get { return Segment.Analytics.PluginType.Before; } }

        public override Segment.Analytics.RawEvent Execute(Segment.Analytics.RawEvent incomingEvent)
        {

            // add timezone, locale, and content necessary for Mixpanel
            incomingEvent.context.Add("locale", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            // StandardName stays the same whether or not daylight saving time is in effect.
            incomingEvent.context.Add("timezone", TimeZoneInfo.Local.StandardName);
            // Each top-level entry (app, device, os, screen) becomes a context section of the same
            // name.
            foreach (var item in SegmentAPI.globalContextData)
            {
                incomingEvent.context.Add(item.Key, item.Value);
            }

            return incomingEvent;
        }
    }

    public class SegmentAPI
    {
        private Segment.Analytics.Analytics analytics;
        /// <summary>
        /// Maps each metadata enum to the property name sent with events. SetGlobalMetaData and
        /// ApplyGlobalMetaData index it directly, so an enum value missing here throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<MetaDataKeyNames, string> metaDataKeys;
        /// <summary>
        /// Maps each action to the event or screen name that is sent. Track and Screen index it
        /// directly, so an action missing here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<Actions, string> actionKeys;
        /// <summary>
        /// Properties merged into every event. Its keys are the wire names from metaDataKeys, not
        /// the enum names.
        /// </summary>
        private JsonObject globalMetaData;

        /// <summary>
        /// Static so ContextPlugin can read it without the instance. It stays null until Start runs
        /// with analytics enabled.
        /// </summary>
        public static Dictionary<string, JsonObject> globalContextData { get; private set; }

        private static Logger Logger = LogManager.GetLogger("SegmentAPI");

        /// <summary>
        /// Lazy's default mode builds the instance once, thread-safely, on first access to
        /// Instance, so the Segment client is also created only once.
        /// </summary>
        private static readonly System.Lazy<SegmentAPI> Lazy = new System.Lazy<SegmentAPI>(() => new SegmentAPI());

        public static SegmentAPI Instance
        {
            get
            {
                return Lazy.Value;
            }
        }

        /// <summary>
        /// Keys updated to new schema defined in PMVP-3166
        /// </summary>
        public Dictionary<MetaDataKeyNames, string> MetaDataKeys
        {
            get
            {
                return metaDataKeys;
            }
            set
            {
                metaDataKeys = value;
            }
        }

        /// <summary>
        /// Keys updated to new schema defined in PMVP-3166 and PMVP-3763
        /// </summary>
        public Dictionary<Actions, string> ActionKeys
        {
            get
            {
                return actionKeys;
            }
            set
            {
                actionKeys = value;
            }
        }

        /// <summary>
        /// Read only by Start, which the constructor calls once. Changing this field afterwards
        /// neither creates nor removes the client.
        /// </summary>
        private Boolean analyticsEnabled = true;

        /// <summary>
        /// Builds both key tables and an empty globalMetaData, then calls Start. Through Lazy this
        /// runs exactly once.
        /// </summary>
        private SegmentAPI()
        {
            MetaDataKeys = new Dictionary<MetaDataKeyNames, string>();
            MetaDataKeys.Add(MetaDataKeyNames.GameName, "gameName");
            MetaDataKeys.Add(MetaDataKeyNames.GameId, "gameId");
            MetaDataKeys.Add(MetaDataKeyNames.Timestamp, "timestamp");
            MetaDataKeys.Add(MetaDataKeyNames.Platform, "platform");
            MetaDataKeys.Add(MetaDataKeyNames.DeviceModel, "deviceModel");
            MetaDataKeys.Add(MetaDataKeyNames.DeviceId, "deviceId");
            MetaDataKeys.Add(MetaDataKeyNames.DeviceName, "deviceName");
            MetaDataKeys.Add(MetaDataKeyNames.OsName, "osName");
            MetaDataKeys.Add(MetaDataKeyNames.Region, "region");
            MetaDataKeys.Add(MetaDataKeyNames.UserId, "userId");
            MetaDataKeys.Add(MetaDataKeyNames.UserName, "userName");
            MetaDataKeys.Add(MetaDataKeyNames.GuildId, "guildId");
            MetaDataKeys.Add(MetaDataKeyNames.GuildName, "guildName");
            MetaDataKeys.Add(MetaDataKeyNames.PlayerLevel, "playerLevel");
            MetaDataKeys.Add(MetaDataKeyNames.TimeZone, "timeZone");
            MetaDataKeys.Add(MetaDataKeyNames.FailureReason, "failureReason");
            MetaDataKeys.Add(MetaDataKeyNames.TextOfButtonOrLink, "textOfButtonOrLink");
            MetaDataKeys.Add(MetaDataKeyNames.PageOrScreen, "pageOrScreenName");
            MetaDataKeys.Add(MetaDataKeyNames.Position, "position");
            MetaDataKeys.Add(MetaDataKeyNames.Email, "emailAddress");
            MetaDataKeys.Add(MetaDataKeyNames.SubFlowType, "subFlowType");
            MetaDataKeys.Add(MetaDataKeyNames.CtaType, "ctaType");
            MetaDataKeys.Add(MetaDataKeyNames.SubscriptionProvider, "subscriptionProvider");
            MetaDataKeys.Add(MetaDataKeyNames.LogOutCode, "logOutCode");
            MetaDataKeys.Add(MetaDataKeyNames.Provider, "provider");
            MetaDataKeys.Add(MetaDataKeyNames.Url, "url");
            MetaDataKeys.Add(MetaDataKeyNames.PackageName, "packageName");
            MetaDataKeys.Add(MetaDataKeyNames.ErrorId, "errorId");
            MetaDataKeys.Add(MetaDataKeyNames.Country, "country");
            MetaDataKeys.Add(MetaDataKeyNames.FromBackground, "fromBackground");
            MetaDataKeys.Add(MetaDataKeyNames.Version, "version");
            MetaDataKeys.Add(MetaDataKeyNames.Build, "build");
            MetaDataKeys.Add(MetaDataKeyNames.EventSource, "eventSource");
            MetaDataKeys.Add(MetaDataKeyNames.ZenmevoAccountId, "zenmevoAccountId");
            MetaDataKeys.Add(MetaDataKeyNames.SubscriptionTier, "subscriptionTier");
            ActionKeys = new Dictionary<Actions, string>();
            ActionKeys.Add(Actions.LoginSelected, "Login Selected");
            ActionKeys.Add(Actions.LoginSucceeded, "Login Succeeded");
            ActionKeys.Add(Actions.LoginFailed, "Login Failed");
            ActionKeys.Add(Actions.RegistrationSelected, "Registration Selected");
            ActionKeys.Add(Actions.RegistrationRequested, "Registration Requested");
            ActionKeys.Add(Actions.RegistrationSucceeded, "Registration Succeeded");
            ActionKeys.Add(Actions.RegistrationFailed, "Registration Failed");
            ActionKeys.Add(Actions.Registration, "Registration");
            ActionKeys.Add(Actions.Click, "Player.Click");
            ActionKeys.Add(Actions.Register, "Player.Register");
            ActionKeys.Add(Actions.Show, "Player.Show");
            ActionKeys.Add(Actions.GameUpsell, "Game Upsell");
            ActionKeys.Add(Actions.GameUpsellRestriction, "Game Upsell Restriction");
            ActionKeys.Add(Actions.SubscriptionSelected, "Subscription Selected");
            ActionKeys.Add(Actions.AccountLoggedOut, "Account Logged Out");
            ActionKeys.Add(Actions.PasswordResetRequested, "Password Reset Requested");
            ActionKeys.Add(Actions.ApplicationOpened, "Application Opened");
            ActionKeys.Add(Actions.ApplicationBackgrounded, "Application Backgrounded");
            ActionKeys.Add(Actions.ApplicationClosed, "Application Closed");
            ActionKeys.Add(Actions.ApplicationErrored, "Application Errored");
            ActionKeys.Add(Actions.ApplicationInstalled, "Application Installed");
            ActionKeys.Add(Actions.ApplicationUpdated, "Application Updated");
            ActionKeys.Add(Actions.GameStarted, "Game Started");
            ActionKeys.Add(Actions.GameOnboarding, "Game Onboarding");
            ActionKeys.Add(Actions.GameCompleted, "Game Completed");
            ActionKeys.Add(Actions.Error, "Error");
            ActionKeys.Add(Actions.HeartBeat, "Heart Beat");
            ActionKeys.Add(Actions.DeepLinkClicked, "Deep Link Clicked");
            ActionKeys.Add(Actions.GameSelected, "Game Selected");
            ActionKeys.Add(Actions.ApplicationMinimized, "Application Minimized");

            globalMetaData = new JsonObject();
            Start();
        }

        /// <summary>
        /// Creates the client only when analyticsEnabled is true. Otherwise analytics stays null,
        /// and every public method checks for that.
        /// </summary>
        private void Start()
        {
            if( analyticsEnabled )
            { 
                // The second argument points the client at the local application-data folder for
                // its stored data.
                var configuration = new Segment.Analytics.Configuration(
                    "YOUR_SEGMENT_WRITE_KEY",
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                    1,
                    10
                    );

                // Context data is built before the client and plugin exist, so the very first
                // event already finds it filled.
                SetGlobalContextData();

                analytics = new Segment.Analytics.Analytics(configuration);
                analytics.Add(new ContextPlugin());
            }
        }

        /// <summary>
        /// Yields once before identifying, so the call happens on the next step of whatever drives
        /// the enumerator, such as a coroutine runner.
        /// </summary>
        public IEnumerator IdentifyDelayed(string userId,JsonObject traits = null)
        { 
            yield return null;
	        Identify(userId, traits);
        }

		/// <summary>
		/// Traits pass through ApplyGlobalMetaData, so identify calls also carry global metadata
		/// and a timestamp. The log prints the caller's traits, not the merged ones.
		/// </summary>
		public void Identify(string userId, JsonObject traits = null)
		{ 
            if( analytics != null )
            { 
			    analytics.Identify(userId, ApplyGlobalMetaData(traits));
			    Logger.Info($"Fired SegmentAPI.Identify() with userId:{userId} and properties: {traits}");
            }
            else
            {
			    Logger.Debug($"Analytics disabled - Attempted to fire SegmentAPI.Identify() with userId:{userId} and properties: {traits}");
            }
		}

		/// <summary>
		/// Gives Track the same one-step delay that IdentifyDelayed gives Identify.
		/// </summary>
		public IEnumerator<object> TrackDelayed(Actions name, JsonObject properties = null)
		{ 
			yield return null;
			Track(name, properties);
		}

        /// <summary>
        /// Metadata is merged before the null check, so a timestamp is produced and logged even
        /// when analytics is disabled.
        /// </summary>
        public void Track(Actions name, JsonObject properties = null)
        {
            var metaData = ApplyGlobalMetaData(properties);

            if (analytics != null)
            { 
	            // Example: Actions.Click is sent under the event name "Player.Click".
	            analytics.Track(ActionKeys[name], metaData);
	            Logger.Info($"Fired SegmentAPI.Track() with name: {name} and properties: {metaData}");
            }
            else
            {
	            Logger.Debug($"Analytics disabled - Attempted to fire SegmentAPI.Track() with name: {name} and properties: {metaData}");
            }
        }

        /// <summary>
        /// Uses the same ActionKeys table as Track, so screen names come from the same vocabulary
        /// as event names.
        /// </summary>
        public void Screen(Actions title, JsonObject properties = null)
		{
			var metaData = ApplyGlobalMetaData(properties);

			if (analytics != null)
			{ 
                analytics.Screen(ActionKeys[title], metaData, "");
                Logger.Info($"Fired SegmentAPI.Screen() with title: {title} and properties: {metaData}");
			}
            else
            {
	            Logger.Debug($"Analytics disabled - Attempted to fire SegmentAPI.Screen() with name:{title} and properties: {metaData}");
            }
		}

		/// <summary>
		/// Unlike the other calls, Group never logs. It does nothing at all when analytics is
		/// disabled.
		/// </summary>
		public void Group(string groupId, JsonObject traits)
		{
			if (analytics != null)
			{ 
				analytics.Group(groupId,ApplyGlobalMetaData(traits));
			}
		}

		/// <summary>
		/// This int overload always overwrites any value already stored under the key.
		/// </summary>
		public void SetGlobalMetaData(MetaDataKeyNames metaDataKey, int value)
		{
			globalMetaData[metaDataKeys[metaDataKey]] = value;
		}

		/// <summary>
		/// This string overload only adds: once a key holds a value, later string calls for it are
		/// ignored. Example: setting UserId to "a" and then "b" keeps "a".
		/// </summary>
		public void SetGlobalMetaData(MetaDataKeyNames metaDataKey, string value)
		{
			if (!globalMetaData.ContainsKey(metaDataKeys[metaDataKey]))
			{ 
                globalMetaData.Add(metaDataKeys[metaDataKey], value);
                Logger.Info("Setting Segment Global Metadata {0} = {1}",metaDataKey.ToString(),value);
			}
		}

		/// <summary>
		/// Builds a new object, so neither the caller's traits object nor globalMetaData is
		/// modified. Caller keys are copied first and global keys only fill gaps, so the caller
		/// wins. Example: traits {userId:"x"} with global {userId:"y", region:"eu"} gives
		/// {userId:"x", region:"eu", timestamp:...}.
		/// </summary>
		private JsonObject ApplyGlobalMetaData(JsonObject traits)
		{
			JsonObject withMetaData = new JsonObject();

			if (traits != null)
			{
				foreach (var key in traits.Keys)
				{
					withMetaData.Add(key, traits[key]);
				}
			}

			foreach (var key in globalMetaData.Keys)
			{
				if (!withMetaData.ContainsKey(key))
				{
					withMetaData.Add(key, globalMetaData[key]);
				}
			}

			// The timestamp is local time at the moment of the call, formatted by the current
			// culture.
			withMetaData.Add(metaDataKeys[MetaDataKeyNames.Timestamp], DateTime.Now.ToString());

			return withMetaData;
		}

		/// <summary>
		/// Replaces globalContextData with a fresh dictionary of four sections. The os name joins
		/// platform and version, as in "Android 13", and the device type is the lowercased
		/// platform, as in "android".
		/// </summary>
		private void SetGlobalContextData()
		{
			globalContextData = new Dictionary<string, JsonObject>();

			// set app
			globalContextData.Add("app",
				new JsonObject() { { "name", Application.ProductName }, { "namespace", Application.Identifier }, { "version", Application.Version } });

			// get unique device id
			string deviceId="";
			// A failure here is logged and the device id stays empty, so startup continues.
			try
			{
				deviceId = new banditoth.MAUI.DeviceId.DeviceIdProvider().GetDeviceId(); 
			}
			catch (Exception ex)
			{
				Logger.Error(ex,"Error while getting unique device id");
			}

			// set device
			globalContextData.Add("device",
				new JsonObject() { 
				{ "id", deviceId },
				{ "model", DeviceInfo.Model },
				{ "name", DeviceInfo.Name },
				{ "type", DeviceInfo.Platform.ToString().ToLowerInvariant() }
				});

			// set os
			globalContextData.Add("os",
				new JsonObject() { { "name", string.Format("{0} {1}",DeviceInfo.Platform,DeviceInfo.VersionString)} });

			// set screen
			globalContextData.Add("screen",
				new JsonObject() { 
				{ "width", DeviceDisplay.Current.MainDisplayInfo.Width }, 
				{ "height", DeviceDisplay.Current.MainDisplayInfo.Height }, 
				{ "density", DeviceDisplay.Current.MainDisplayInfo.Density } 
				});
		}
	}
}
