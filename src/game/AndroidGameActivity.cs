/*
 * Starts the game inside an Android activity. OnCreate sets up a full-screen immersive window and
 * chooses a logging backend. It registers process-wide crash and exit handlers, reads launch
 * options from the intent extras, and sets global memory, threading and compression switches for
 * mobile. It then installs Android implementations into the native, storage and settings
 * singletons, builds the Game and hands its view to SetContentView. Options that need a loaded
 * game, such as achievement resets and unlocks, are kept in locals and applied later through
 * Game.AfterInitAction. The lifecycle overrides suspend, resume or close FMOD to match the
 * activity state.
 */
using System;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using ChaiFoxes.FMODAudio;
using game;
using game.ai;
using game.compress;
using game.logger;
using game.manager;
using game.manager.update;
using game.setting;
using game.sound;
using game.storage;
using game.util;
using game.video;
using game.xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game {
    /// <summary>
    /// Abstract, so it cannot be launched itself; a derived activity inherits this whole startup
    /// sequence and the FMOD lifecycle handling.
    /// </summary>
    public abstract class AndroidGameActivity : Microsoft.Xna.Framework.AndroidGameActivity {
        // The MonoGame generated game class
        private Game _game;

        // The XNA Game View
        private View _view;

        /// <summary>
        /// Reassigned in OnCreate once the logging backend has been chosen, so later messages go
        /// through a logger obtained from that backend.
        /// </summary>
        static game.logger.Logger Logger = LogManager.GetLogger("AndroidGameActivity");

        /// <summary>
        /// Static handle to the running activity, set as the first step of OnCreate; each newly
        /// created activity overwrites it.
        /// </summary>
        public static AndroidGameActivity INSTANCE;

        protected override void OnCreate(Bundle bundle) {

            INSTANCE = this;

            //Android
            base.OnCreate(bundle);

            // Title bar
            RequestWindowFeature(WindowFeatures.NoTitle);

            // Keep screen on and remove title bar
            Window.AddFlags(WindowManagerFlags.KeepScreenOn | WindowManagerFlags.Fullscreen);
            // Clears ForceNotFullscreen so it cannot compete with the Fullscreen flag added just
            // above.
            Window.ClearFlags(WindowManagerFlags.ForceNotFullscreen);

            // Hide nav bar (Full screen)
            SystemUiFlags uiOption =
                 (SystemUiFlags.Fullscreen
                    | SystemUiFlags.HideNavigation
                    | SystemUiFlags.Immersive
                    | SystemUiFlags.ImmersiveSticky);
            // SystemUiVisibility is typed as StatusBarVisibility, so the SystemUiFlags combination
            // is cast; with ImmersiveSticky the bars reappear briefly on a swipe and then hide
            // again.
            Window.DecorView.SystemUiVisibility = (StatusBarVisibility)uiOption;

            try {
                // With a debugger attached, logs go to the Android logger manager; otherwise NLog
                // is used. Only Java.Lang.Throwable is caught around this choice.
                if (Debugger.IsAttached) {
                    LogManager.LogManagr = new AndroidLoggerManager();
                } else {
                    Android.Util.Log.Info("YPLOG", "Setting NLOG as LogManager");
                    LogManager.LogManagr = new NLogManager(true);
                }

            } catch (Java.Lang.Throwable t) {
                Android.Util.Log.Error("YPLOG", "Error while tweaking logger");
                Android.Util.Log.Error("YPLOG", t.ToString());
            }

            Logger = LogManager.GetLogger("AndroidGameActivity");
            Logger.Info("Initialized Logger");


            // Unhandled managed exceptions are logged, written to the Android log and shown to the
            // user as a long toast by UnhandledExceptionTrapper.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionTrapper);
            //Exiting, kill services
            AppDomain.CurrentDomain.ProcessExit += (s, e) => {
                // On process exit the native manager is shut down before the achievement manager.
                Logger.Info("Game exited ... ");
                NativeManager.Instance.Exit();
                AchievementManager.Instance.Exit();
            };

            try {
                // The package manager supplies VersionName for display and VersionCode for the
                // build number; a missing package only logs a warning and leaves VersionUtil
                // untouched.
                var version = ApplicationContext.PackageManager.GetPackageInfo(PackageName, 0).VersionName;
                VersionUtil.Version = version;
                var build = ApplicationContext.PackageManager.GetPackageInfo(PackageName, 0).VersionCode;
                // The integer version code becomes a string by concatenation; for example 42
                // becomes "42".
                VersionUtil.Build = build + "";
            } catch (Android.Content.PM.PackageManager.NameNotFoundException e) {
                Logger.Warn(e, "Error while getting version number");
            }

            //Command line
            bool useDDebug = false;
            // Launch options default to off or empty. The extras below fill them in, and the
            // achievement ones are consumed only later inside AfterInitAction.
            bool resetAchievements = false;
            String resetAchievement = null;
            bool unlockAchievements = false;
            String unlockAchievement = null;

            String level = null;
            // Both coordinates stay 0 unless given. They are passed with level to the Game
            // constructor as the starting position.
            int x = 0;
            int y = 0;

            try {
                if (Intent != null && Intent.Extras != null && Intent.Extras.KeySet() != null) {
                    Logger.Info("Reading Intents");
                    // Each extra is rewritten as -key=value so the Arguments parser can read it
                    // like a command line; for example an extra level with value intro becomes
                    // -level=intro.
                    String[] args = new string[Intent.Extras.KeySet().Count];
                    int i = 0;
                    foreach (string key in Intent.Extras.KeySet()) {
                        args[i++] = String.Format("-{0}={1}", key, Intent.Extras.GetString(key));
                    }
                    var arguments = new Arguments(args);
                    // Debug logging is switched on immediately for ddebug or log, so the rest of
                    // startup already logs at debug level; ddebug is applied again after parsing.
                    if (arguments.HasParam("ddebug") || arguments.HasParam("log")) {
                        Logger.Info("Logger forced to Debug");
                        LogManager.SetToDebug();
                    }

                    // An empty extras bundle gives a zero-length array and takes the else branch.
                    if (args != null && args.Length > 0) {
                        Logger.Info("Launch parameters");
                        Logger.Info(arguments.ListParameters());

                        //-ddebug   = Force debug mode
                        if (arguments.HasParam("ddebug")) {
                            useDDebug = true;
                        }

                        //-nosound
                        if (arguments.HasParam("nosound")) {
                            // This static switch is set before
                            // SoundMusicComponent.Instance.Initialize runs further down in
                            // OnCreate.
                            SoundMusicComponent.DISABLED = true;
                        }

                        //-resetachievements
                        if (arguments.HasParam("resetachievements")) {
                            // When both options are given, the all-achievements flag wins over the
                            // single id below; AfterInitAction checks the flag first.
                            resetAchievements = true;
                        }

                        //-resetachievement
                        if (arguments.HasParam("resetachievement")) {
                            resetAchievement = arguments.GetStringParam("resetachievement");
                        }

                        //-dunlockachievements
                        if (arguments.HasParam("dunlockachievements")) {
                            // As with reset, the all-achievements unlock flag wins over the single
                            // id below.
                            unlockAchievements = true;
                        }

                        //-dunlockachievement
                        if (arguments.HasParam("dunlockachievement")) {
                            unlockAchievement = arguments.GetStringParam("dunlockachievement");
                        }

                        //-level
                        if (arguments.HasParam("level")) {
                            level = arguments.GetStringParam("level");
                        }

                        //-x
                        if (arguments.HasParam("x")) {
                            x = arguments.GetIntParam("x");
                        }

                        //-y
                        if (arguments.HasParam("y")) {
                            y = arguments.GetIntParam("y");
                        }

                    } else {
                        Logger.Info("No launch parameters");
                    }
                } else {
                    Logger.Info("No intents");
                }
            } catch (Exception e) {
                // Any failure while reading extras is logged, and startup continues with whatever
                // options were set before the failure.
                Logger.Warn(e, "Error while reading intents");
            }

            Logger.Info("Testing logger output from console : ");
            // Writes straight to the console streams, between two logger lines, to show whether
            // they reach the same log output.
            System.Console.Out.WriteLine("Testing OUT WRITELINE");
            System.Console.Error.WriteLine("Testing ERR WRITELINE");
            Logger.Info("Testing logger output done ");

            //Set DEBUG mode if "-ddebug"
            if(useDDebug) {
                LogManager.SetToDebug();
            }

            // TotalMem and AvailMem are in bytes and are converted to megabytes; MemoryClass and
            // LargeMemoryClass are already in megabytes.
            var activityManager = GetSystemService(ActivityService) as ActivityManager;
            var memoryInfo = new ActivityManager.MemoryInfo();
            activityManager.GetMemoryInfo(memoryInfo);
            Logger.Info("Total Memory : {0}MB", (int) MemUtil.ConvertBytesToMegabytes(memoryInfo.TotalMem));
            Logger.Info("Memory Class : {0}MB", activityManager.MemoryClass);
            Logger.Info("Large Memory Class : {0}MB", activityManager.LargeMemoryClass);
            Logger.Info("Available Memory  : {0}MB", (int) MemUtil.ConvertBytesToMegabytes(memoryInfo.AvailMem));

            // Mobile tuning of global switches, all set before the Game is constructed.
            // MemUtil.TotalMemory takes the currently available memory rather than the device
            // total, and the loader and path-finding thread counts are kept low.
            Game.NoGC = true;
            MemUtil.TotalMemory = (int) MemUtil.ConvertBytesToMegabytes(memoryInfo.AvailMem);
            MemUtil.CollectThreshold = 1;
            FMODPlayer.SoundCacheEntryCount = 32;
            CompressionHelper.USE_COMPRESSION = true;
            LoaderComponent.THREAD_MAX = 2;
            LoaderComponent.THREAD_TEXTURE_MAX = 2;
            PathFinderComponent.MaxThread = 1;


            Logger.Info("Disabling XML Cache");
            XmlManager.USE_CACHE = false;

            //Set Native Manager Implementation
            Logger.Info("Android Native Manager set");
            // The Android native manager is installed before the language and device queries
            // logged below; its Init runs only later, in AfterInitAction, once a Game exists.
            NativeManager.Instance.NativeManagerImpl = new AndroidNativeManager();
            Logger.Info("Native language : {0}", NativeManager.Instance.GetLanguage());
            Logger.Info("Native time : {0}", TimeUtil.ToUnixTimeMilliseconds());
            Logger.Info("Is Phone : {0}", OSUtil.IsPhone());
            Logger.Info("Is Tablet : {0}", OSUtil.IsTablet());
            Logger.Info("Is TV : {0}", OSUtil.IsTV());

            //StorageManager
            StorageManager.Instance.StorageImpl = new AndroidStorageManager();
            // Storage gets its Android backend and is initialized before the settings manager is
            // created and reads its settings.
            StorageManager.Instance.Init();

            //Setting manager
            new SettingsManager();
            // The manager is constructed on the line above, before SettingsManager.Instance is
            // used here.
            SettingsManager.Instance.ReadSettings();

            //Initialize sound early
            //Sounds
            SoundMusicComponent.Instance.Initialize();

            //Android Video Player
            CutsceneComponent.GetCutscenePlayer = (game) => new VideoCutscenePlayerAndroid();

            // Game.LoadingDone calls this after all components are added and resized. It closes
            // over the launch locals above, so achievement options take effect only once loading
            // has finished.
            Game.AfterInitAction = (game) => {
                Logger.Info("After Init Start : ");

                //Set persistence
                Logger.Info("Initializing Persistence");
                // Persistence is created here, after loading, with the compact backend.
                new global::game.persistence.PersistenceManager(new global::game.persistence.compact.CompactPersistenceManager());

                //Init Native Manager
                Logger.Info("Initializing Native Manager");
                NativeManager.Instance.Init(game);

                //Init Achievements after game init to avoid native calls during startup
                Logger.Info("Setting Achievement manager");
                // A local achievement backend is installed only when none has been set, so an
                // implementation assigned earlier is kept.
                if (AchievementManager.Instance.AchievementManagerImpl == null) {
                    AchievementManager.Instance.AchievementManagerImpl = new global::game.manager.LocalAchievementManager();
                }
                AchievementManager.Instance.Init();

                // Resets are applied before unlocks, so passing both a reset and an unlock option
                // leaves the unlock as the last change.
                if (resetAchievements) {
                    AchievementManager.Instance.ResetAchievements();
                } else if (!String.IsNullOrWhiteSpace(resetAchievement)) {
                    AchievementManager.Instance.LockAchievement(resetAchievement);
                }
                if (unlockAchievements) {
                    AchievementManager.Instance.UnlockAllAchievements();
                } else if (!String.IsNullOrWhiteSpace(unlockAchievement)) {
                    AchievementManager.Instance.UnlockAchievement(unlockAchievement);
                }
                
            };

            // Remove title bar
            if(ActionBar != null) {
                ActionBar.Hide();
            }

            //Force debug mode if set before
            Game.Debug = useDDebug;
            // Debug mode from -ddebug also unlocks videos. In Game.LoadingDone it skips the
            // warning and splash screens.
            if (Game.Debug) {
                Game.UnlockVideos = true;
            }

            // A 0x0, non-windowed request with vsync and msaa on is passed in; the constructor
            // replaces the size with DisplayManager's validated mode. The Android View comes from
            // the game's services and becomes the content view before Run starts the loop.
            _game = new Game(0, 0, false, true, true, Game.FORCED_FPS_MAX, level, x, y);
            _view = _game.Services.GetService(typeof(View)) as View;
        
            // Create our OpenGL view, and display it
            SetContentView(_view);
            _game.Run();
        }

        public override void Finish() {
            // Closes FMOD before the activity finishes; OnDestroy also closes it.
            FMODManager.Close();
            base.Finish();
        }

        protected override void OnPause() {
            Logger.Info("LIFECYCLE : ON PAUSE");

            Logger.Debug("Suspending FMOD");
            // Audio is suspended whenever the activity leaves the foreground.
            FMODManager.Suspend();

            base.OnPause();
        }

        protected override void OnResume() {
            Logger.Info("LIFECYCLE : ON RESUME");

            Logger.Debug("Resuming FMOD");
            // Resumes audio each time the activity returns to the foreground.
            FMODManager.Resume();

            base.OnResume();
        }

        protected override void OnRestart() {
            Logger.Info("LIFECYCLE : ON RESTART");

            Logger.Debug("Resuming FMOD");
            // After a stop, Android calls OnRestart and then OnResume, so both resume calls run on
            // the way back.
            FMODManager.Resume();
            
            base.OnRestart();
        }

        protected override void OnDestroy() {
            Logger.Info("LIFECYCLE : ON DESTROY");

            Logger.Debug("Closing FMOD");
            FMODManager.Close();

            base.OnDestroy();
        }

        /// <summary>
        /// Only logs; Android calls OnPause before OnStop, so audio is already suspended by then.
        /// </summary>
        protected override void OnStop() {
            Logger.Info("LIFECYCLE : ON STOP");

            base.OnStop();
        }


        /// <summary>
        /// Logs the exception object and the event args through the game logger and the Android
        /// log, then shows a long toast on the application context.
        /// </summary>
        private static void UnhandledExceptionTrapper(Object sender, UnhandledExceptionEventArgs e) {
            Logger logger = LogManager.GetLogger(typeof(AndroidGameActivity));
            logger.Error("Global unhandled Exception occured ");
            logger.Error(e.ExceptionObject.ToString());
            logger.Error(e.ToString());

            Android.Util.Log.Error("YPLOG", "Global unhandled Exception occured");
            Android.Util.Log.Error("YPLOG", e.ToString());
            Toast.MakeText(Android.App.Application.Context, String.Format("Error : {0}", e),
                ToastLength.Long).Show();
        }
    }
}
