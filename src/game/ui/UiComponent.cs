using System;
using System.Collections.Generic;
using game.batch;
using game.common;
using game.component;
using game.effect;
using game.input;
using game.level;
using game.logger;
using game.manager;
using game.persistence;
using game.screen;
using game.sound;
using game.sprite;
using game.story;
using game.texture;
using game.timer;
using game.transition;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Texture = game.texture.Texture;

namespace game.ui
{
    /// <summary>
    /// Holds and draws the game's UI: one current screen (menu, dialog, subtitle...), shown and
    /// hidden with a fade, plus an overlay with the toast and a front component (the achievement
    /// popup). Screens asked for while another one is shown wait as the next component until the
    /// current one has faded out. It routes the input of the keyboard, mouse, gamepad and touch
    /// managers to the screens, and tells the rest of the game when it is frozen.
    /// UI coordinates grow upward; a screen fills the UI area, which is the window divided by the
    /// display's UI scale.
    /// </summary>
    public class UiComponent : MonogameDrawableComponent, IAllInputListener
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(UiComponent));

        private static readonly Lazy<UiComponent> Lazy = new Lazy<UiComponent>(() => new UiComponent());

        public static UiComponent Instance => Lazy.Value;

        /// <summary>
        /// How the game behind the UI is frozen. FREEZE_UI is the pause while a menu is the current
        /// component; the others are asked for with FreezeGame and last until UnfreezeGame.
        /// </summary>
        public enum FreezeType
        {
            NONE,
            FREEZE_UI,
            FREEZE_CUTSCENE,
            FREEZE_ALL
        }

        /// <summary>
        /// Milliseconds a screen takes to fade in or out.
        /// </summary>
        public static readonly int FadeTimerDefault = 300;

        /// <summary>
        /// Fade duration used by the next show or hide; a fade keeps the duration it started with.
        /// </summary>
        public static int FadeTimer { get; set; } = FadeTimerDefault;

        /// <summary>
        /// A texture of the UI atlas; the atlas holding it is the UI atlas.
        /// </summary>
        private static readonly string UiAtlasReferenceTexture = "ui_box_white";

        private static readonly string CrtEffectName = "CrtEffect";

        private static TextureAtlas _uiAtlas;

        /// <summary>
        /// The atlas of the ui_* textures.
        /// </summary>
        public static TextureAtlas UiAtlas
        {
            get
            {
                if (_uiAtlas == null)
                {
                    _uiAtlas = TextureManager.Instance.GetTexture(UiAtlasReferenceTexture)?.TextureAtlas;
                }

                return _uiAtlas;
            }
        }

        /// <summary>
        /// Colour is blended as non-premultiplied, and the alpha accumulates so the target holds
        /// premultiplied colour for the composite.
        /// </summary>
        private static readonly BlendState RenderTargetBlendState = new BlendState
        {
            ColorSourceBlend = Blend.SourceAlpha,
            ColorDestinationBlend = Blend.InverseSourceAlpha,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.InverseSourceAlpha
        };

        private static readonly RasterizerState ScissorRasterizerState = new RasterizerState
        {
            CullMode = CullMode.None,
            ScissorTestEnable = true
        };

        private readonly UiLayer _screenLayer;
        private readonly UiLayer _overlayLayer;

        private UiItem _currentUiItem;
        private UiItem _nextUiItem;
        private FadeTransition _transition;
        private UiItem _frontComponent;

        private FreezeType _freezeType = FreezeType.NONE;
        private FreezeType _appliedFreezeType = FreezeType.NONE;

        private bool _effectCrt;
        private BaseEffect _effect;
        private BaseEffect _effectCrtInstance;
        private Matrix _viewMatrix;
        private Matrix _projectionMatrix;

        private RenderTarget2D _renderTarget;
        private bool _renderTargetFilled;
        private Batches _compositeBatches;
        private Quad _compositeQuad;

        private int _uiScale = 1;
        private bool _listenersAdded;

        // screens, built on first use and kept until ClearAllComponents
        private EpilepsyWarningScreen _epilepsyWarningScreen;
        private SplashScreen _splashScreen;
        private StartMenu _startMenu;
        private OptionMenu _optionMenu;
        private LoadMenu _loadMenu;
        private InGameMenu _inGameMenu;
        private ExtrasMenu _extrasMenu;
        private ImagesScreen _imagesScreen;
        private VideosScreen _videosScreen;
        private OstScreen _ostScreen;
        private CreditsScreen _creditsScreen;
        private LinkScreen _linkScreen;
        private GamepadScreen _gamepadScreen;
        private GammaScreen _gammaScreen;
        private WarningSaveScreen _warningSaveScreen;
        private AchievementScreen _achievementScreen;
        private Inventory _inventory;
        private Toast _toast;
        private readonly List<Dialog> _dialogs = new List<Dialog>();
        private Dialog _lastDialog;

        private UiComponent()
        {
            // Drawn over the world and updated after it, so a level sees a requested screen as the
            // next component before it is shown.
            DrawOrder = 10000;
            UpdateOrder = 10000;

            _screenLayer = new UiLayer("ui-screen-layer");
            _overlayLayer = new UiLayer("ui-overlay-layer");
            ComputeUiSize(DisplayManager.Instance != null ? DisplayManager.Instance.WindowFrame : Rectangle.Empty);

            _viewMatrix = Matrix.CreateLookAt(Vector3.UnitZ, -Vector3.UnitZ, Vector3.UnitY);
        }

        public override void Initialize()
        {
            base.Initialize();

            _effect = EffectManager.Instance.GetStandardEffect();
            _effectCrtInstance = EffectManager.Instance.GetEffect(CrtEffectName);

            _compositeBatches = new Batches("UiComponent_Composite", 1, 512, false, false, false);
            _compositeBatches.Id = "ui-composite";
            _compositeBatches.GetTextureFunc = quad => _renderTarget;

            if (!_listenersAdded)
            {
                KeyboardManager.Instance.AddListener(this);
                GamepadManager.Instance.AddListener(this);
                MouseManager.Instance.AddListener(this);
                TouchManager.Instance.AddListener(this);
                _listenersAdded = true;
            }
        }

        #region size

        public int ScreenUiWidth => _screenLayer.Width;

        public int ScreenUiHeight => _screenLayer.Height;

        public override void Resize(Rectangle bounds)
        {
            base.Resize(bounds);
            ComputeUiSize(bounds);
            Logger.Debug("UI resized to {0}x{1} at scale {2}", ScreenUiWidth, ScreenUiHeight, _uiScale);

            // The target follows the back buffer; it is built again on next use.
            _renderTarget?.Dispose();
            _renderTarget = null;
            _renderTargetFilled = false;
        }

        private void ComputeUiSize(Rectangle bounds)
        {
            _uiScale = Math.Max(1, DisplayManager.Instance != null ? DisplayManager.Instance.UiScale : 1);
            int width = bounds.Width / _uiScale;
            int height = bounds.Height / _uiScale;
            foreach (var layer in new[] { _screenLayer, _overlayLayer })
            {
                layer.Scale = _uiScale;
                layer.Width = width;
                layer.Height = height;
                layer.GeometryChanged = true;
            }
        }

        #endregion

        #region current component

        /// <summary>
        /// The component waiting to be shown once the current one has faded out; null when none.
        /// </summary>
        public UiItem NextUiItem => _nextUiItem;

        public UiItem CurrentUiItem => _currentUiItem;

        /// <summary>
        /// True while a component is shown or about to be.
        /// </summary>
        public bool HasCurrentUiComponent()
        {
            return _currentUiItem != null || _nextUiItem != null;
        }

        public bool CurrentUiComponentInstanceOf(Type type)
        {
            return _currentUiItem != null && type.IsInstanceOfType(_currentUiItem);
        }

        /// <summary>
        /// Hides the current component (with a fade) and shows this one afterwards. Asking again
        /// for the component already shown keeps it.
        /// </summary>
        public void SetNextComponent(UiItem item)
        {
            if (item == null)
            {
                HideCurrentComponent();
                return;
            }

            if (item == _currentUiItem && (_transition == null || _transition.FadeIn))
            {
                _nextUiItem = null;
                return;
            }

            Logger.Debug("Next UI component : {0}", item);
            _nextUiItem = item;
            if (_currentUiItem is SubtitleDialog && item is SubtitleDialog)
            {
                // A subtitle following closely replaces the shown one directly, without fading out
                // and in.
                _transition = null;
                CompleteHide();
                if (_nextUiItem == item)
                {
                    DisplayNext(true);
                }
            }
            else if (_currentUiItem != null)
            {
                StartFadeOut();
            }
        }

        public void ShowComponent(UiItem item)
        {
            SetNextComponent(item);
        }

        /// <summary>
        /// Fades the current component out and hides it; a component waiting to be shown is
        /// dropped.
        /// </summary>
        public void HideCurrentComponent()
        {
            _nextUiItem = null;
            if (_currentUiItem != null)
            {
                StartFadeOut();
            }
        }

        /// <summary>
        /// Hides the current component at once, without a fade, and drops the one waiting.
        /// </summary>
        public void ForceHideCurrentComponent()
        {
            _nextUiItem = null;
            _transition = null;
            if (_currentUiItem != null)
            {
                CompleteHide();
            }

            _nextUiItem = null;
        }

        private void StartFadeOut()
        {
            if (_transition != null && !_transition.FadeIn)
            {
                return;
            }

            float alpha = _transition?.Alpha ?? 1f;
            _transition = new FadeTransition(FadeTimer, false, alpha);
            // A screen on its way out takes no more input.
            _screenLayer.Inputable = false;
        }

        private void CompleteHide()
        {
            var item = _currentUiItem;
            _currentUiItem = null;
            _screenLayer.RemoveChildComponent(item);
            _screenLayer.Inputable = true;

            // A screen may open another one from its Hide (the soundtrack screen goes back to the
            // extras); a component already asked for wins over it.
            var pending = _nextUiItem;
            _nextUiItem = null;
            Logger.Debug("Hiding UI component : {0}", item);
            item.Hide();
            if (pending != null)
            {
                _nextUiItem = pending;
            }
        }

        private void DisplayNext(bool immediate)
        {
            var item = _nextUiItem;
            _nextUiItem = null;
            _currentUiItem = item;
            // The screens size themselves from their parent while displaying.
            _screenLayer.AddChildComponent(item);
            _screenLayer.Inputable = true;
            _transition = immediate ? null : new FadeTransition(FadeTimer, true);
            Logger.Debug("Displaying UI component : {0}", item);
            item.Display();
        }

        private void UpdateTransition(int elapsedMilliseconds)
        {
            // A component hidden by its owner (subtitles stopped with the video) is no longer
            // shown: it is let go without hiding it again.
            if (_currentUiItem != null && !_currentUiItem.Visible && (_transition == null || _transition.FadeIn))
            {
                Logger.Debug("UI component hidden by its owner : {0}", _currentUiItem);
                _screenLayer.RemoveChildComponent(_currentUiItem);
                _currentUiItem = null;
                _transition = null;
                _screenLayer.Inputable = true;
            }

            if (_transition != null)
            {
                _transition.Update(elapsedMilliseconds);
                if (_transition.Done)
                {
                    var fadeIn = _transition.FadeIn;
                    _transition = null;
                    if (!fadeIn && _currentUiItem != null)
                    {
                        CompleteHide();
                    }
                }
            }

            // Several hides and shows may follow each other within a frame (a Display that opens
            // another screen); a few rounds are enough.
            for (int i = 0; i < 4 && _currentUiItem == null && _nextUiItem != null; i++)
            {
                DisplayNext(false);
            }
        }

        /// <summary>
        /// Alpha of the current component, following its fade.
        /// </summary>
        private float CurrentAlpha => _transition?.Alpha ?? 1f;

        #endregion

        #region screens

        public EpilepsyWarningScreen ShowEpilepsyWarningScreen()
        {
            _epilepsyWarningScreen ??= new EpilepsyWarningScreen();
            SetNextComponent(_epilepsyWarningScreen);
            return _epilepsyWarningScreen;
        }

        public SplashScreen ShowSplashScreen()
        {
            _splashScreen ??= new SplashScreen();
            SetNextComponent(_splashScreen);
            return _splashScreen;
        }

        public void ShowStartMenu()
        {
            _startMenu ??= new StartMenu();
            SetNextComponent(_startMenu);
        }

        public void ShowLoadMenu(bool showAutosave, Action closeCallback)
        {
            _loadMenu ??= new LoadMenu();
            _loadMenu.ShowAutosave = showAutosave;
            _loadMenu.CloseCallback = closeCallback;
            SetNextComponent(_loadMenu);
        }

        public void ShowOptions(Action closeCallback)
        {
            _optionMenu ??= new OptionMenu();
            _optionMenu.CloseCallback = closeCallback;
            SetNextComponent(_optionMenu);
        }

        /// <summary>
        /// Builds the options again (after a language change, so every text is in the new
        /// language) and puts them in place of the shown ones at once, with the given button
        /// selected.
        /// </summary>
        public void ReloadOptions(int selectedIndex)
        {
            var closeCallback = _optionMenu?.CloseCallback;
            var optionMenu = new OptionMenu();
            optionMenu.CloseCallback = closeCallback;
            optionMenu.SetButtonIndexToSelectOnOpening(selectedIndex);
            _optionMenu = optionMenu;

            _nextUiItem = optionMenu;
            _transition = null;
            if (_currentUiItem != null)
            {
                CompleteHide();
            }

            if (_nextUiItem == optionMenu)
            {
                DisplayNext(true);
            }
        }

        /// <summary>
        /// Drops every kept screen, so the next Show builds it again (with the texts and fonts of
        /// the current language). The current component stays until it is hidden.
        /// </summary>
        public void ClearAllComponents()
        {
            Logger.Info("Clearing all UI components");
            _epilepsyWarningScreen = null;
            _splashScreen = null;
            _startMenu = null;
            _optionMenu = null;
            _loadMenu = null;
            _inGameMenu = null;
            _extrasMenu = null;
            _imagesScreen = null;
            _videosScreen = null;
            _ostScreen = null;
            _creditsScreen = null;
            _linkScreen = null;
            _gamepadScreen = null;
            _gammaScreen = null;
            _warningSaveScreen = null;
            _achievementScreen = null;
            _inventory = null;
            _dialogs.RemoveAll(dialog => dialog != _currentUiItem && dialog != _nextUiItem);
            _lastDialog = null;
            if (_toast != null)
            {
                _overlayLayer.RemoveChildComponent(_toast);
                _toast = null;
            }
        }

        public void ShowExtrasMenu()
        {
            _extrasMenu ??= new ExtrasMenu();
            SetNextComponent(_extrasMenu);
        }

        public void ShowInGameMenu()
        {
            _inGameMenu ??= new InGameMenu();
            SetNextComponent(_inGameMenu);
        }

        /// <summary>
        /// Opens the pause menu when a level is being played: no component shown or coming, and
        /// no freeze from a cutscene or a script.
        /// </summary>
        public void ShowInGameMenuIfIngame()
        {
            if (!HasCurrentUiComponent() && _freezeType == FreezeType.NONE)
            {
                ShowInGameMenu();
            }
        }

        public GamepadScreen ShowGamepadScreen()
        {
            _gamepadScreen ??= new GamepadScreen();
            SetNextComponent(_gamepadScreen);
            return _gamepadScreen;
        }

        public GammaScreen ShowGammaScreen()
        {
            _gammaScreen ??= new GammaScreen();
            SetNextComponent(_gammaScreen);
            return _gammaScreen;
        }

        public WarningSaveScreen ShowWarningSaveScreen()
        {
            _warningSaveScreen ??= new WarningSaveScreen();
            SetNextComponent(_warningSaveScreen);
            return _warningSaveScreen;
        }

        public void ShowInventory(Action closeCallback)
        {
            _inventory ??= new Inventory();
            _inventory.CloseCallback = closeCallback;
            SetNextComponent(_inventory);
        }

        public void ShowAchievementScreen(Action closeCallback)
        {
            _achievementScreen ??= new AchievementScreen();
            _achievementScreen.CloseCallback = closeCallback;
            SetNextComponent(_achievementScreen);
        }

        public void ShowVideosScreen(string titleKey, string iconTexture, string backgroundTexture, List<string> videos)
        {
            _videosScreen ??= new VideosScreen();
            _videosScreen.Init(titleKey, iconTexture, backgroundTexture, videos);
            SetNextComponent(_videosScreen);
        }

        public void ShowImagesScreen(string titleKey, string iconTexture, string backgroundTexture, List<string> images)
        {
            _imagesScreen ??= new ImagesScreen();
            _imagesScreen.Init(titleKey, iconTexture, backgroundTexture, images);
            SetNextComponent(_imagesScreen);
        }

        public void ShowOstScreen()
        {
            _ostScreen ??= new OstScreen();
            SetNextComponent(_ostScreen);
        }

        public void ShowCreditsScreen()
        {
            _creditsScreen ??= new CreditsScreen();
            SetNextComponent(_creditsScreen);
        }

        public void ShowLinkScreen(Action closeCallback)
        {
            _linkScreen ??= new LinkScreen();
            _linkScreen.CloseCallback = closeCallback;
            SetNextComponent(_linkScreen);
        }

        /// <summary>
        /// Shows a character dialog. The dialog gets the previous one, whose centre picture it
        /// cross-fades from; the displayCallback runs when it is displayed, and the closeCallback
        /// when the reader is done (it usually hides the dialog).
        /// </summary>
        public void ShowDialog(DialogTheme theme, string title, string text, Texture icon, Texture image, int[] imageOffset,
            bool leftIcon, bool rightIcon, int timer, Action displayCallback, Action closeCallback)
        {
            var dialog = AcquireDialog();
            dialog.Setup(theme, title, text, icon, image, imageOffset, leftIcon, rightIcon, timer, _lastDialog,
                displayCallback, closeCallback);
            _lastDialog = dialog;
            SetNextComponent(dialog);
        }

        /// <summary>
        /// A dialog that is neither shown, waiting nor the previous one, so setting it up changes
        /// nothing on screen.
        /// </summary>
        private Dialog AcquireDialog()
        {
            foreach (var dialog in _dialogs)
            {
                if (dialog != _currentUiItem && dialog != _nextUiItem && dialog != _lastDialog)
                {
                    return dialog;
                }
            }

            var newDialog = new Dialog();
            _dialogs.Add(newDialog);
            return newDialog;
        }

        /// <summary>
        /// A new subtitle dialog on each call: a video prepares one per subtitle before playing.
        /// </summary>
        public SubtitleDialog GetSubtitleDialog()
        {
            return new SubtitleDialog();
        }

        public void ShowToast(string text)
        {
            if (_toast == null)
            {
                _toast = new Toast();
                _overlayLayer.InsertChildComponent(0, _toast);
            }

            _toast.Setup(text);
            _toast.Display();
        }

        /// <summary>
        /// Shows an item over everything else (the achievement popup) until HideFrontComponent; it
        /// takes pointer input but no key or pad input.
        /// </summary>
        public void ShowFrontComponent(UiItem item)
        {
            if (item == null)
            {
                return;
            }

            if (_frontComponent != null && _frontComponent != item)
            {
                HideFrontComponent();
            }

            _frontComponent = item;
            _overlayLayer.AddChildComponent(item);
            item.Display();
            item.Inputable = true;
        }

        public void HideFrontComponent()
        {
            if (_frontComponent == null)
            {
                return;
            }

            _frontComponent.Hide();
            _overlayLayer.RemoveChildComponent(_frontComponent);
            _frontComponent = null;
        }

        /// <summary>
        /// Ends the running game: sounds, timers, interactives, saved state of the session and the
        /// map are reset and the game is unfrozen. Then afterQuit runs (to restore a save or load a
        /// level), or the start menu is shown.
        /// </summary>
        public void QuitGame(Action beforeQuit = null, Action afterQuit = null)
        {
            Logger.Info("Quitting the game");
            beforeQuit?.Invoke();

            SoundMusicComponent.Instance.StopAll(false);
            TimerComponent.Instance.Reset();
            // The reset cleared the timer's freeze; it is applied again below.
            _appliedFreezeType = FreezeType.NONE;
            // The map's exit hook runs while the hero and the state are still there.
            LevelComponent.Instance.ResetCurrentMap();
            InteractivesComponent.Instance.Reset();
            PersistenceManager.Instance.ResetCurrentState();
            StoryManager.Instance.CurrentStorySet(null);
            UnfreezeGame();

            if (afterQuit != null)
            {
                afterQuit();
            }
            else
            {
                ShowStartMenu();
            }
        }

        #endregion

        #region freeze

        public void FreezeGame(FreezeType freezeType)
        {
            Logger.Debug("Freezing game : {0}", freezeType);
            _freezeType = freezeType;
            ApplyFreeze();
        }

        public void UnfreezeGame()
        {
            Logger.Debug("Unfreezing game");
            _freezeType = FreezeType.NONE;
            ApplyFreeze();
        }

        /// <summary>
        /// The freeze in force: one asked for with FreezeGame, else FREEZE_UI while a menu (any
        /// component but a dialog, a subtitle or a scroller) is shown, else NONE.
        /// </summary>
        public FreezeType CurrentFreezeType
        {
            get
            {
                if (_freezeType != FreezeType.NONE)
                {
                    return _freezeType;
                }

                return _currentUiItem != null && PausesGame(_currentUiItem) ? FreezeType.FREEZE_UI : FreezeType.NONE;
            }
        }

        public bool IsGameFrozen => CurrentFreezeType != FreezeType.NONE;

        private static bool PausesGame(UiItem item)
        {
            return !(item is Dialog || item is SubtitleDialog || item is Scroller);
        }

        private void ApplyFreeze()
        {
            var freezeType = CurrentFreezeType;
            if (freezeType == _appliedFreezeType)
            {
                return;
            }

            _appliedFreezeType = freezeType;
            // Timed callbacks not allowed to run while frozen wait.
            TimerComponent.Instance.Frozen = freezeType != FreezeType.NONE;
        }

        #endregion

        #region effects

        /// <summary>
        /// Draws the screens with the CRT look until SetEffectNone.
        /// </summary>
        public void SetEffectCrt()
        {
            _effectCrt = true;
        }

        public void SetEffectNone()
        {
            _effectCrt = false;
        }

        #endregion

        #region update and draw

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            UpdateTransition(elapsedMilliseconds);

            _screenLayer.Update(elapsedMilliseconds);
            _overlayLayer.Update(elapsedMilliseconds);

            ApplyFreeze();

            // A fading screen is drawn into a target first, then laid over the game with its
            // alpha. This happens before the frame is drawn: switching back from a target may
            // clear the back buffer.
            _renderTargetFilled = false;
            if (_currentUiItem != null && CurrentAlpha < 1f)
            {
                RenderScreenLayerToTarget();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (_effect == null)
            {
                return;
            }

            var graphicsDevice = GraphicsDevice;
            var previousRasterizerState = graphicsDevice.RasterizerState;
            var previousScissor = graphicsDevice.ScissorRectangle;
            PrepareEffects(graphicsDevice);

            if (_currentUiItem != null)
            {
                var screenEffect = _effectCrt ? _effectCrtInstance : _effect;
                if (_renderTargetFilled)
                {
                    DrawComposite(graphicsDevice, screenEffect, CurrentAlpha);
                }
                else if (CurrentAlpha >= 1f)
                {
                    SetUiStates(graphicsDevice, BlendState.NonPremultiplied);
                    DrawItem(graphicsDevice, screenEffect, _screenLayer, null);
                }
            }

            if (_overlayLayer.Children.Count > 0)
            {
                SetUiStates(graphicsDevice, BlendState.NonPremultiplied);
                DrawItem(graphicsDevice, _effect, _overlayLayer, null);
            }

            graphicsDevice.RasterizerState = previousRasterizerState;
            graphicsDevice.ScissorRectangle = previousScissor;
        }

        private void PrepareEffects(GraphicsDevice graphicsDevice)
        {
            var viewport = graphicsDevice.Viewport;
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, viewport.Width, 0, viewport.Height, 0, 100000);
            foreach (var effect in new[] { _effect, _effectCrtInstance })
            {
                effect.ViewMatrix = _viewMatrix;
                effect.ProjectionMatrix = _projectionMatrix;
                effect.WorldMatrix = Matrix.Identity;
                effect.CameraPosition = Vector2.Zero;
                effect.ViewportWidth = viewport.Width;
                effect.ViewportHeight = viewport.Height;
            }
        }

        private void SetUiStates(GraphicsDevice graphicsDevice, BlendState blendState)
        {
            graphicsDevice.DepthStencilState = DepthStencilState.None;
            graphicsDevice.BlendState = blendState;
            graphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            graphicsDevice.RasterizerState = ScissorRasterizerState;
        }

        private void RenderScreenLayerToTarget()
        {
            if (_effect == null)
            {
                return;
            }

            var graphicsDevice = GraphicsDevice;
            var viewport = graphicsDevice.Viewport;
            if (viewport.Width <= 0 || viewport.Height <= 0)
            {
                return;
            }

            if (_renderTarget == null || _renderTarget.Width != viewport.Width || _renderTarget.Height != viewport.Height)
            {
                _renderTarget?.Dispose();
                _renderTarget = new RenderTarget2D(graphicsDevice, viewport.Width, viewport.Height, false,
                    SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
            }

            var previousRasterizerState = graphicsDevice.RasterizerState;
            graphicsDevice.SetRenderTarget(_renderTarget);
            graphicsDevice.Clear(Color.Transparent);
            PrepareEffects(graphicsDevice);
            SetUiStates(graphicsDevice, RenderTargetBlendState);
            DrawItem(graphicsDevice, _effect, _screenLayer, null);
            graphicsDevice.SetRenderTarget(null);
            // Nothing of this frame is drawn yet; the frame starts from black.
            graphicsDevice.Clear(Color.Black);
            graphicsDevice.RasterizerState = previousRasterizerState;
            _renderTargetFilled = true;
        }

        /// <summary>
        /// Lays the target over the frame: it holds premultiplied colour, so the fade scales all
        /// four channels.
        /// </summary>
        private void DrawComposite(GraphicsDevice graphicsDevice, BaseEffect effect, float alpha)
        {
            var viewport = graphicsDevice.Viewport;
            if (_compositeQuad == null)
            {
                _compositeQuad = new Quad(0, 0, 0, viewport.Width, viewport.Height, null, Color.White);
            }

            _compositeQuad.Init(0, 0, 0, viewport.Width, viewport.Height, null, new Color(alpha, alpha, alpha, alpha));
            _compositeQuad.Scale = 1;
            _compositeQuad.ComputeVerticesPosition();

            _compositeBatches.Clear();
            _compositeBatches.AddQuad(_compositeQuad, false);
            _compositeBatches.Finish();

            SetUiStates(graphicsDevice, BlendState.AlphaBlend);
            graphicsDevice.ScissorRectangle = new Rectangle(0, 0, viewport.Width, viewport.Height);
            effect.WorldMatrix = Matrix.Identity;
            _compositeBatches.Draw(graphicsDevice, effect);
        }

        /// <summary>
        /// Draws an item and then its children. Quads of an item are laid out in its parent's
        /// coordinates times the scale, so its batch is moved to the parent's origin in the window.
        /// Children of a clipping content area are cut to it, within the clip of its ancestors.
        /// </summary>
        private void DrawItem(GraphicsDevice graphicsDevice, BaseEffect effect, UiItem item, Rectangle? clip)
        {
            if (!item.Visible)
            {
                return;
            }

            if (item.HasData())
            {
                var parent = item.ParentItem;
                float originX = parent?.InputRectangle.Left ?? 0;
                float originY = parent?.InputRectangle.Top ?? 0;
                effect.WorldMatrix = Matrix.CreateTranslation(originX, originY, 0);
                graphicsDevice.ScissorRectangle = ToScissorRectangle(graphicsDevice, clip);
                item.Draw(graphicsDevice, effect);
            }

            var childClip = clip;
            if (item is Ninepatch.NinepatchContent content && content.ClipChildren)
            {
                var area = item.InputRectangle;
                childClip = clip.HasValue ? Rectangle.Intersect(clip.Value, area) : area;
            }

            var children = item.Children;
            for (var i = 0; i < children.Count; i++)
            {
                DrawItem(graphicsDevice, effect, children[i], childClip);
            }
        }

        /// <summary>
        /// UI rectangles count from the bottom of the window, scissor rectangles from the top.
        /// </summary>
        private static Rectangle ToScissorRectangle(GraphicsDevice graphicsDevice, Rectangle? clip)
        {
            var viewport = graphicsDevice.Viewport;
            if (!clip.HasValue)
            {
                return new Rectangle(0, 0, viewport.Width, viewport.Height);
            }

            var area = clip.Value;
            return new Rectangle(area.Left, viewport.Height - (area.Top + area.Height), Math.Max(0, area.Width), Math.Max(0, area.Height));
        }

        public override void Reset()
        {
            ForceHideCurrentComponent();
            HideFrontComponent();
            UnfreezeGame();
        }

        #endregion

        #region input

        private bool _inputable = true;

        public bool Inputable
        {
            get => _inputable;
            set => _inputable = value;
        }

        private bool AcceptsInput => _inputable && Enabled;

        public void KeyPressed(KeyEvent e)
        {
            if (AcceptsInput) _screenLayer.KeyPressed(e);
        }

        public void KeyLongPressed(KeyEvent e)
        {
            if (AcceptsInput) _screenLayer.KeyLongPressed(e);
        }

        public void KeyReleased(KeyEvent e)
        {
            if (AcceptsInput) _screenLayer.KeyReleased(e);
        }

        public void ButtonPressed(GamepadEvent gamepadEvent)
        {
            if (AcceptsInput) _screenLayer.ButtonPressed(gamepadEvent);
        }

        public void ButtonLongPressed(GamepadEvent gamepadEvent)
        {
            if (AcceptsInput) _screenLayer.ButtonLongPressed(gamepadEvent);
        }

        public void ButtonReleased(GamepadEvent gamepadEvent)
        {
            if (AcceptsInput) _screenLayer.ButtonReleased(gamepadEvent);
        }

        public void MousePressed(MouseEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.MousePressed(e);
            _screenLayer.MousePressed(e);
        }

        public void MouseLongPressed(MouseEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.MouseLongPressed(e);
            _screenLayer.MouseLongPressed(e);
        }

        public void MouseReleased(MouseEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.MouseReleased(e);
            _screenLayer.MouseReleased(e);
        }

        public void MouseClicked(MouseEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.MouseClicked(e);
            _screenLayer.MouseClicked(e);
        }

        public void MouseDoubleClicked(MouseEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.MouseDoubleClicked(e);
            _screenLayer.MouseDoubleClicked(e);
        }

        public void MouseScrolled(MouseEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.MouseScrolled(e);
            _screenLayer.MouseScrolled(e);
        }

        public void MouseMoved(MouseEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.MouseMoved(e);
            _screenLayer.MouseMoved(e);
        }

        public void MouseEntered(MouseEvent e)
        {
        }

        public void MouseExited(MouseEvent e)
        {
        }

        public void TouchTapped(TouchEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.TouchTapped(e);
            _screenLayer.TouchTapped(e);
        }

        public void TouchDoubleTapped(TouchEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.TouchDoubleTapped(e);
            _screenLayer.TouchDoubleTapped(e);
        }

        public void TouchScrolled(TouchEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.TouchScrolled(e);
            _screenLayer.TouchScrolled(e);
        }

        public void TouchHold(TouchEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.TouchHold(e);
            _screenLayer.TouchHold(e);
        }

        public void TouchPressed(TouchEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.TouchPressed(e);
            _screenLayer.TouchPressed(e);
        }

        public void TouchReleased(TouchEvent e)
        {
            if (!AcceptsInput) return;
            _overlayLayer.TouchReleased(e);
            _screenLayer.TouchReleased(e);
        }

        #endregion

        /// <summary>
        /// A layer of the UI: it fills the UI area at the UI scale, and its children (the screens,
        /// or the toast and the front component) are laid out in it.
        /// </summary>
        private class UiLayer : UiItem
        {
            public UiLayer(string id) : base(id, 0, 0, 0, 0, 0, 1, false)
            {
            }

            public override TextureAtlas TextureAtlas => UiAtlas;
        }
    }
}
