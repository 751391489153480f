/*
 * Runs the game's startup and per-frame loop on top of MonoGame. The constructor validates the
 * requested resolution, chooses vsync or a fixed time step, creates the graphics and display
 * managers, and builds a shared resize routine. Initialize registers custom content readers and
 * adds just the loader component. When loading completes, LoadingDone removes the loader, adds the
 * game components in a fixed order, resizes them, runs the host callbacks, and queues either a
 * launch level or the startup screens. The constructor and most overrides catch exceptions and
 * pass them to HandleException, which only logs them.
 */
using System;
using game.ai;
using game.am;
using game.camera;
using game.common;
using game.component;
using game.compress;
using game.effect;
using game.font;
using game.image;
using game.input;
using game.level;
using game.light;
using game.logger;
using game.manager;
using game.setting;
using game.sound;
using game.storage;
using game.texture;
using game.timer;
using game.ui;
using game.ui.control.menu;
using game.ui.control.menu.level;
using game.util;
using game.video;
using game.xml;
using game.zone;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace game {
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class Game : CommonGame {
        /// <summary>
        /// Maximum synchronized FPS
        /// </summary>
        public const int FORCED_FPS_MAX = 144;

        /// <summary>
        /// Minimum synchronized FPS
        /// </summary>
        public const int FORCED_FPS_MIN = 30;

        private static readonly Logger Logger =
            LogManager.GetLogger(typeof(Game));

        /// <summary>
        /// Level requested at launch. When it is not blank, LoadingDone opens it instead of the
        /// start menu and skips the warning and splash screens.
        /// </summary>
        public static string LevelToOpen { get; set; }

        /// <summary>
        /// Start coordinates passed with LevelToOpen to LevelComponent.LoadLevel.
        /// </summary>
        public static int LevelX { get; set; }
        public static int LevelY { get; set; }

        /// <summary>
        /// Display settings kept after DisplayManager has validated the requested mode.
        /// </summary>
        private int _initWidth;
        private int _initHeight;
        private bool _initWindowed;

        /// <summary>
        /// Host callback run in LoadingDone right after the loader is removed and memory is
        /// collected, before any game component has been added.
        /// </summary>
        public static Action<Game> AfterLoadAction;

        /// <summary>
        /// Host callback run at the end of LoadingDone's setup, after all components are added and
        /// resized but before the first screen is queued.
        /// </summary>
        public static Action<Game> AfterInitAction;

        public static Action<Game, GamepadEvent> AfterPushStartAction;

        /// <summary>
        /// Resizes DisplayManager and then every IMonogameComponent to the window's client bounds.
        /// It is shared by the ClientSizeChanged handler, LoadingDone and ForceResize.
        /// </summary>
        private Action _resizeLambda;

        public static bool UnlockVideos { get; set; }

        public static bool Debug { get; set; }

        public static bool NoSteam { get; set; }

        public static bool NoEpic { get; set; }

        public static bool NoSound { get; set; }

        public static bool NoVideo { get; set; }

        public static bool NoGC { get; set; }

        /// <summary>
        /// Set in LoadingDone to true on phones and tablets; it decides whether the virtual gamepad
        /// component is added.
        /// </summary>
        public static bool UseVirtualGamepad { get; set; }

        /// <summary>
        /// Reads the visual debug component's flag on each access rather than storing a copy.
        /// </summary>
        public static bool DrawDebug => VisualDebugComponent.Instance.DrawDebug;

        private LoaderComponent _loaderComponent;

        /// <summary>
        /// The requested size is replaced by the result of DisplayManager.ValidateSettingsDisplay,
        /// so callers can pass 0x0 as the Android activity does.
        /// </summary>
        public Game(int width = 0, int height = 0,
            bool windowed = false, bool vsync = true,
            bool msaa = true, int maxFPS = FORCED_FPS_MAX,
            string level = null, int x = 0, int y = 0) {
            try {
                // Registers this instance as the shared game first, before the display and
                // graphics setup below.
                MonogameComponent.GAME = this;

                Logger.Info("STARTING GAME (v{0} b{1})", VersionUtil.Version, VersionUtil.Build);

                Logger.Info("Parameters :");
                Logger.Info(" - width : {0}", width);
                Logger.Info(" - height : {0}", height);
                Logger.Info(" - windowed : {0}", windowed);
                Logger.Info(" - vsync : {0}", vsync);
                Logger.Info(" - msaa : {0}", msaa);
                Logger.Info(" - maxFPS : {0}", maxFPS);
                Logger.Info(" - level : {0}", level);
                Logger.Info(" - x : {0}", x);
                Logger.Info(" - y : {0}", y);

                DisplayManager.ListScreenResolutions(true);

                //Reduce resolution
                var displayMode = DisplayManager.ValidateSettingsDisplay(width, height, windowed);
                width = displayMode.Width;
                height = displayMode.Height;
                Logger.Info("Display mode after validation :  {0}x{1}", width, height);

                _initWidth = width;
                _initHeight = height;
                _initWindowed = windowed;

                LevelToOpen = level;
                LevelX = x;
                LevelY = y;

                //Init fps controls
                if (vsync) {
                    // With vsync the frame rate follows the display, so the fixed time step is
                    // turned off and maxFPS is not used.
                    IsFixedTimeStep = false;
                } else {
                    // maxFPS is bounded by FORCED_FPS_MIN and FORCED_FPS_MAX before it becomes the
                    // divisor below.
                    maxFPS = MathUtils.Constraint(maxFPS, FORCED_FPS_MIN, FORCED_FPS_MAX);
                    IsFixedTimeStep = true;
                    // Without vsync a fixed time step of one second divided by maxFPS is used;
                    // TimeSpan ticks are 100 ns, so TicksPerSecond is 10000000. At 144 FPS that
                    // gives 69444 ticks, about 6.94 ms per frame.
                    TargetElapsedTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / maxFPS);
                }

                GraphicsDeviceManager graphics;
                // Windowed mode keeps the default back buffer size, while full screen requests the
                // validated width and height; both use the HiDef profile and pass vsync through.
                if (windowed) {
                    graphics = new GraphicsDeviceManager(this) {
                        GraphicsProfile = GraphicsProfile.HiDef,
                        SynchronizeWithVerticalRetrace = vsync
                    };
                } else {
                    graphics = new GraphicsDeviceManager(this) {
                        GraphicsProfile = GraphicsProfile.HiDef,
                        SynchronizeWithVerticalRetrace = vsync,

                        PreferredBackBufferWidth = width,
                        PreferredBackBufferHeight = height
                    };
                }

                // Logged before and after DisplayManager is created with the graphics manager, so
                // any change it makes to these settings shows in the second line.
                Logger.Info("Graphics init    :    msaa = {0}    vsync = {1}    fixed = {2}    forced = {3}", graphics.PreferMultiSampling, graphics.SynchronizeWithVerticalRetrace, IsFixedTimeStep, TargetElapsedTime);

                var displayManager = new DisplayManager(this, graphics);

                Logger.Info("Graphics applied :    msaa = {0}    vsync = {1}    fixed = {2}    forced = {3}", graphics.PreferMultiSampling, graphics.SynchronizeWithVerticalRetrace, IsFixedTimeStep, TargetElapsedTime);

                // Both client dimensions must be positive, otherwise nothing is resized and a skip
                // is logged. DisplayManager is always resized before the components.
                _resizeLambda = () => {
                    if (Window.ClientBounds.Size.X > 0) {
                        if (Window.ClientBounds.Size.Y > 0) {
                            Logger.Info("Resizing components");

                            DisplayManager.Instance.Resize(Window.ClientBounds);
                            foreach (IGameComponent component in Components) {
                                if (component is IMonogameComponent monogameComponent) {
                                    monogameComponent.Resize(Window.ClientBounds);
                                }
                            }
                            return;
                        }
                    }
                    Logger.Info("Resizing components skipped - size = 0");
                };

                Logger.Info("DONE CONSTRUCTOR");
            } catch (Exception e) {
                // Construction errors are logged and not rethrown.
                HandleException(e);
            }
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {
            try {
                Logger.Info("INITIALIZE");

                IsMouseVisible = false;

                // Components present at this point get rising update and draw orders in steps of
                // 10 from 110: the first gets 110, the second 120. Components added later in
                // LoadingDone are not renumbered by this loop.
                var order = 100;
                foreach (IGameComponent component in Components) {
                    order += 10;
                    if (component is GameComponent gameComponent) {
                        gameComponent.UpdateOrder = order;
                    }
                    if (component is DrawableGameComponent drawableGameComponent) {
                        drawableGameComponent.DrawOrder = order;
                    }
                }

                // Every window size change runs the shared resize routine.
                Window.ClientSizeChanged += (sender, args) => {
                    _resizeLambda();
                };

                Logger.Debug("Setting up custom readers : ");
                // Each custom reader is registered under its prepared type name with a factory, so
                // the content pipeline can build it when an asset of that type is loaded.
                var typeName = ContentTypeReaderManager.PrepareType(typeof(BitmapFontContentReader).FullName);
                Logger.Debug(" - {0}", typeName);
                ContentTypeReaderManager.AddTypeCreator(typeName, () => new BitmapFontContentReader());
                typeName = ContentTypeReaderManager.PrepareType(typeof(TextureAtlasContentReader).FullName);
                Logger.Debug(" - {0}", typeName);
                ContentTypeReaderManager.AddTypeCreator(typeName, () => new TextureAtlasContentReader());
                typeName = ContentTypeReaderManager.PrepareType(typeof(TexturePackContentReader).FullName);
                Logger.Debug(" - {0}", typeName);
                ContentTypeReaderManager.AddTypeCreator(typeName, () => new TexturePackContentReader());
                typeName = ContentTypeReaderManager.PrepareType(typeof(XmlContentReader).FullName);
                Logger.Debug(" - {0}", typeName);
                ContentTypeReaderManager.AddTypeCreator(typeName, () => new XmlContentReader());
                typeName = ContentTypeReaderManager.PrepareType(typeof(ZoneContentReader).FullName);
                Logger.Debug(" - {0}", typeName);
                ContentTypeReaderManager.AddTypeCreator(typeName, () => new ZoneContentReader());
                Logger.Debug("Setting up custom readers - done");

                //Managers
                new XmlManager(this);

                // Only the loader is added here. The other game components wait until the loader
                // calls LoadingDone through this callback.
                _loaderComponent = new LoaderComponent();
                _loaderComponent.SetLoadingDoneAction(() => LoadingDone());
                Components.Add(_loaderComponent);

                // Culling is turned off, so triangles of either winding order are drawn.
                GraphicsDevice.RasterizerState = RasterizerState.CullNone;

                Logger.Info("INITIALIZE DONE");
                // base.Initialize runs last, once the loader is already in Components, so the
                // loader is initialized with it.
                base.Initialize();
            } catch (Exception e) {
                HandleException(e);
            }
        }

        /// <summary>
        /// Runs once when loading finishes. The order matters: the loader is removed, memory is
        /// collected, AfterLoadAction runs, components are added in the listed order, the resize
        /// routine runs so they start at the window size, and AfterInitAction runs with everything
        /// in place.
        /// </summary>
        private void LoadingDone() {
            _loaderComponent.Enabled = false;
            Components.Remove(_loaderComponent);
            _loaderComponent = null;

            MemUtil.Collect(true);

            if (AfterLoadAction != null) {
                Logger.Debug("Invoking After Load Action");
                AfterLoadAction(this);
            }

            var keyboardManager = KeyboardManager.Instance;
            GamepadManager.Instance.ListGamepads(true);


            // On touch devices the virtual gamepad starts disabled; startAction enables it once
            // the first screen is chosen.
            UseVirtualGamepad = OSUtil.IsPhone() || OSUtil.IsTablet();
            if (UseVirtualGamepad) {
                VirtualGamepadComponent.Instance.Enabled = false;
            }

            var textureManager = TextureManager.Instance;
            // Texture, effect and cutscene managers all share the game's ContentManager.
            textureManager.ContentManager = Content;

            new Camera();

            var effectManager = EffectManager.Instance;
            effectManager.ContentManager = Content;

            CutsceneComponent cutsceneComponent = CutsceneComponent.Instance;
            cutsceneComponent.ContentManager = Content;
            // The cutscene component is added disabled and hidden.
            cutsceneComponent.Enabled = false;
            cutsceneComponent.Visible = false;

            // These components are added after Initialize's numbering loop, so none of them get
            // its 110, 120 orders.
            Components.Add(InputComponent.Instance);
            Components.Add(FpsComponent.Instance);
            Components.Add(TimerComponent.Instance);
            Components.Add(LevelComponent.Instance);
            Components.Add(InteractivesComponent.Instance);
            Components.Add(SoundMusicComponent.Instance);
            Components.Add(PathFinderComponent.Instance);
            Components.Add(TileLayerComponent.Instance);
            Components.Add(SceneComponent.Instance);
            Components.Add(LightComponent.Instance);
            Components.Add(BlendComponent.Instance);
            Components.Add(BloodBorderComponent.Instance);
            if (UseVirtualGamepad) {
                Components.Add(VirtualGamepadComponent.Instance);
            }
            Components.Add(ScreenFaderComponent.Instance);
            Components.Add(VisualDebugComponent.Instance);
            Components.Add(cutsceneComponent);
            Components.Add(UiComponent.Instance);

            // The camera constructed above is added last, after the UI component.
            Components.Add(Camera.Get());

            Logger.Debug("Resize");
            // Runs once so every component just added receives the current client bounds.
            _resizeLambda();

            if (AfterInitAction != null) {
                Logger.Debug("Invoking After Init Action");
                AfterInitAction(this);
            }

            // Opens the launch level with save set to true, or shows the start menu. Mouse, touch
            // and virtual gamepad input are enabled only after that choice.
            Action startAction = () => {
                //Open Level ?
                if(!string.IsNullOrWhiteSpace(LevelToOpen)) {
                    LevelComponent.Instance.LoadLevel(LevelToOpen, LevelX, LevelY, 0, save:true);
                } else { //Start menu
                    UiComponent.Instance.ShowStartMenu();
                }
                //Enable Mouse, Touch and virtual gamepad
                MouseManager.Instance.Enabled = true;
                TouchManager.Instance.Enabled = true;
                VirtualGamepadComponent.Instance.Enabled = true;

            };

            // A normal launch chains the epilepsy warning, then the splash screen, then
            // startAction through close callbacks. Debug mode or a launch level runs startAction
            // directly. Both paths go through QueueAction instead of running at once.
            if(!Debug && string.IsNullOrWhiteSpace(LevelToOpen)) {
                //Launch  | Splashscreen => Startup Action
                QueueAction(() => {
                    UiComponent.Instance.ShowEpilepsyWarningScreen().CloseCallback = () => {
                        UiComponent.Instance.ShowSplashScreen().CloseCallback = () => {
                            startAction();
                        };
                    };
                });
            } else {
                //Launch immediate action
                QueueAction(startAction);
            }
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            try {
                // Only wraps the base call so a loading failure is logged rather than thrown.
                base.LoadContent();
            } catch (Exception e) {
                HandleException(e);
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent() {
            try {
                base.UnloadContent();
            } catch (Exception e) {
                HandleException(e);
            }
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {
            try {
                // One timer reading is shared by every manager updated this frame.
                int timerMs = GameTimer.ElapsedMilliseconds;

                // Input managers update only while the game window is active. The native and
                // achievement managers update every frame.
                if (IsActive) {
                    KeyboardManager.Instance.Update(timerMs);
                    MouseManager.Instance.Update(timerMs);
                    GamepadManager.Instance.Update(timerMs);
                    TouchManager.Instance.Update(timerMs);
                }

                NativeManager.Instance.Update(timerMs);

                AchievementManager.Instance.Update(timerMs);

                // Components update after the managers above, so they see this frame's input
                // state.
                base.Update(gameTime);
            } catch (Exception e) {
                HandleException(e);
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {
            try {
                // Rebinds the back buffer before the components draw, so a render target left
                // bound earlier does not receive the frame.
                GraphicsDevice.SetRenderTarget(null);
                base.Draw(gameTime);
            } catch (Exception e) {
                HandleException(e);
            }
        }

        protected void Reset() {
            try {
                Logger.Info("Resetting components");
            } catch (Exception e) {
                HandleException(e);
            }
        }

        protected override void Dispose(bool disposing) {
            try {
                base.Dispose(disposing);
            } catch (Exception e) {
                HandleException(e);
            }
        }

        protected override void OnExiting(object sender, EventArgs args) {
            Logger.Info("Request game exiting");
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Logs only; the exception is not rethrown, so the caller carries on after the failure.
        /// </summary>
        public void HandleException(Exception e) {
            Logger.Error(e, "Game unhandled exception occured");
        }

        public void UpdateWindowTitle() {
            Window.Title = "Yuppie Psycho";
        }

        /// <summary>
        /// Runs the same resize routine as a window size change, for callers that change the
        /// display without one.
        /// </summary>
        public void ForceResize() {
            _resizeLambda();
        }
    }
}
