using System;
using System.Collections.Generic;
using game.action;
using game.common;
using game.component;
using game.logger;
using game.timer;
using game.ui;
using game.video;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.input
{
    /// <summary>
    /// Turns the player's keys, gamepad buttons and on-screen pad into game actions: each frame the
    /// held direction goes to the registered action listeners as a walk action (a stop action once
    /// it is let go), a press of interact or of the object keys as a one-shot action, and the menu
    /// and inventory keys open those screens. Nothing is dispatched while a UI screen, a fade, a
    /// cutscene or a game freeze holds the screen, or while input is frozen.
    /// </summary>
    public class InputComponent : MonogameComponent, IKeyListener, IGamepadListener
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(InputComponent));

        /// <summary>
        /// One rebindable key: a fixed key that always works, plus up to three keys the player sets
        /// in the options (Keys.None when unset).
        /// </summary>
        public class Key
        {
            public Keys KeycodeHardcoded;
            public Keys Keycode1;
            public Keys Keycode2;
            public Keys Keycode3;

            public Key(Keys keycodeHardcoded, Keys keycode1 = Keys.None, Keys keycode2 = Keys.None, Keys keycode3 = Keys.None)
            {
                KeycodeHardcoded = keycodeHardcoded;
                Keycode1 = keycode1;
                Keycode2 = keycode2;
                Keycode3 = keycode3;
            }

            public bool IsTriggeredFor(KeyEvent e)
            {
                return e.Key != Keys.None &&
                       (e.Key == KeycodeHardcoded || e.Key == Keycode1 || e.Key == Keycode2 || e.Key == Keycode3);
            }

            public override string ToString()
            {
                return string.Format("{0}|{1}|{2}|{3}", KeycodeHardcoded, Keycode1, Keycode2, Keycode3);
            }
        }

        /// <summary>
        /// One gamepad binding of up to three buttons. Unused slots repeat the first button, so a
        /// binding never matches a button it was not given. TextureLegendName is the picture of
        /// the button shown in on-screen legends.
        /// </summary>
        public class Button
        {
            public GamepadButton Button1;
            public GamepadButton Button2;
            public GamepadButton Button3;

            public string TextureLegendName { get; set; }

            public Button(GamepadButton button1, GamepadButton? button2 = null, GamepadButton? button3 = null, string textureLegendName = null)
            {
                Button1 = button1;
                Button2 = button2 ?? button1;
                Button3 = button3 ?? button1;
                TextureLegendName = textureLegendName;
            }

            public bool IsTriggeredFor(GamepadEvent gamepadEvent)
            {
                return gamepadEvent.Button == Button1 || gamepadEvent.Button == Button2 || gamepadEvent.Button == Button3;
            }

            public override string ToString()
            {
                return string.Format("{0}|{1}|{2}", Button1, Button2, Button3);
            }
        }

        /// <summary>
        /// Screens the input opens over the game.
        /// </summary>
        public enum GameActionUI
        {
            INVENTORY,
            INGAME_MENU
        }

        #region bindings

        public static readonly Key KEY_UP = new Key(Keys.Up, Keys.W);
        public static readonly Key KEY_DOWN = new Key(Keys.Down, Keys.S);
        public static readonly Key KEY_LEFT = new Key(Keys.Left, Keys.A);
        public static readonly Key KEY_RIGHT = new Key(Keys.Right, Keys.D);
        public static readonly Key KEY_INTERACT = new Key(Keys.None, Keys.E, Keys.Space);
        public static readonly Key KEY_INVENTORY = new Key(Keys.None, Keys.I, Keys.Tab);
        public static readonly Key KEY_RUN = new Key(Keys.None, Keys.LeftShift, Keys.RightShift);
        public static readonly Key KEY_PREVIOUS = new Key(Keys.None, Keys.Q);
        public static readonly Key KEY_NEXT = new Key(Keys.None, Keys.R);
        public static readonly Key KEY_MENU = new Key(Keys.Escape);

        public static readonly Button BUTTON_UP = new Button(GamepadButton.Up);
        public static readonly Button BUTTON_DOWN = new Button(GamepadButton.Down);
        public static readonly Button BUTTON_LEFT = new Button(GamepadButton.Left);
        public static readonly Button BUTTON_RIGHT = new Button(GamepadButton.Right);
        public static readonly Button BUTTON_ACTIVATE = new Button(GamepadButton.A);
        public static readonly Button BUTTON_INVENTORY = new Button(GamepadButton.Y, GamepadButton.Select);
        public static readonly Button BUTTON_RUN = new Button(GamepadButton.X, GamepadButton.RT);
        public static readonly Button BUTTON_PREVIOUS = new Button(GamepadButton.LB);
        public static readonly Button BUTTON_MENU = new Button(GamepadButton.Start);
        public static readonly Button BUTTON_UI_SELECT = new Button(GamepadButton.A);
        public static readonly Button BUTTON_UI_BACK = new Button(GamepadButton.B);

        #endregion

        private static readonly Lazy<InputComponent> Lazy = new Lazy<InputComponent>(() => new InputComponent());

        public static InputComponent Instance => Lazy.Value;

        private readonly List<IActionListener> _registeredListeners = new List<IActionListener>(8);
        private readonly List<IActionListener> _dispatchListeners = new List<IActionListener>(8);

        private GameAction _actionToDispatch;
        private GameActionUI? _actionUiToDispatch;
        private GameAction _lastMoveAction;
        private int _freezeRemainingTime;

        private ulong _frame;
        private bool _activatePressedVirtual;
        private ulong _activatePressedFrame;

        private InputComponent()
        {
            HandleActionUi = true;
        }

        public override void Initialize()
        {
            base.Initialize();
            KeyboardManager.Instance.AddListener(this);
            GamepadManager.Instance.AddListener(this);
        }

        #region properties

        /// <summary>
        /// One-shot action sent to the action listeners on the next update (dropped if the game does
        /// not take input then).
        /// </summary>
        public GameAction ActionToDispatch
        {
            get => _actionToDispatch;
            set => _actionToDispatch = value;
        }

        /// <summary>
        /// Screen opened on the next update, unless UI actions are not handled then.
        /// </summary>
        public GameActionUI? ActionUiToDispatch
        {
            get => _actionUiToDispatch;
            set => _actionUiToDispatch = value;
        }

        /// <summary>
        /// False while a scripted screen (e.g. the elevator panel) takes the menu and inventory
        /// keys for itself.
        /// </summary>
        public bool HandleActionUi { get; set; }

        /// <summary>
        /// Interact is held: the key, the pad button, or the on-screen button (which sets this every
        /// frame it is touched; a value not renewed for a frame lapses).
        /// </summary>
        public bool ActivatePressed
        {
            get
            {
                return (_activatePressedVirtual && _frame - _activatePressedFrame <= 1) ||
                       KeyboardManager.Instance.IsKeyPressed(KEY_INTERACT) ||
                       GamepadManager.Instance.IsButtonPressed(BUTTON_ACTIVATE);
            }
            set
            {
                _activatePressedVirtual = value;
                _activatePressedFrame = _frame;
            }
        }

        /// <summary>
        /// False while input is frozen (FreezeInput).
        /// </summary>
        public bool Inputable => _freezeRemainingTime <= 0;

        /// <summary>
        /// Run is asked: the run key or button held, the stick pushed far, or the on-screen run
        /// button touched.
        /// </summary>
        public bool IsRunPressed()
        {
            return KeyboardManager.Instance.IsKeyPressed(KEY_RUN) ||
                   GamepadManager.Instance.IsButtonPressed(BUTTON_RUN) ||
                   GamepadManager.Instance.IsDirectionStrong() ||
                   (global::game.Game.UseVirtualGamepad && VirtualGamepadComponent.Instance.ButtonRunTouched);
        }

        #endregion

        /// <summary>
        /// Ignores all input for the given time, e.g. so the key that closed a screen does not act on
        /// the game too. A longer freeze already running is kept.
        /// </summary>
        public void FreezeInput(int milliseconds)
        {
            if (milliseconds > _freezeRemainingTime)
            {
                _freezeRemainingTime = milliseconds;
            }
        }

        public void AddRegisteredListeners(IActionListener listener)
        {
            if (listener != null && !_registeredListeners.Contains(listener))
            {
                _registeredListeners.Add(listener);
            }
        }

        public void RemoveRegisteredListeners(IActionListener listener)
        {
            _registeredListeners.Remove(listener);
        }

        /// <summary>
        /// The walk action of the held directions: opposite directions cancel out, null when none.
        /// </summary>
        public static GameAction ComputeMoveKeys(bool down, bool up, bool left, bool right)
        {
            int x = (right ? 1 : 0) - (left ? 1 : 0);
            int y = (up ? 1 : 0) - (down ? 1 : 0);
            return GameAction.GetWalkAction(x, y);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _frame++;

            if (_freezeRemainingTime > 0)
            {
                _freezeRemainingTime -= GameTimer.ElapsedMilliseconds;
            }

            bool gameInput = IsGameTakingInput();

            GameAction moveAction = gameInput ? ComputeMoveAction() : null;
            if (moveAction != null)
            {
                Dispatch(moveAction);
            }
            else if (_lastMoveAction != null)
            {
                Dispatch(GameAction.StopAction);
            }
            _lastMoveAction = moveAction;

            GameAction action = _actionToDispatch;
            _actionToDispatch = null;
            if (action != null && gameInput)
            {
                Dispatch(action);
            }

            GameActionUI? actionUi = _actionUiToDispatch;
            _actionUiToDispatch = null;
            if (actionUi != null && gameInput && HandleActionUi)
            {
                HandleUi(actionUi.Value);
            }
        }

        public override void Reset()
        {
            _actionToDispatch = null;
            _actionUiToDispatch = null;
            _lastMoveAction = null;
            _freezeRemainingTime = 0;
            _activatePressedVirtual = false;
            HandleActionUi = true;
        }

        private bool IsGameTakingInput()
        {
            return Inputable &&
                   !CutsceneComponent.Instance.IsPlaying &&
                   !UiComponent.Instance.HasCurrentUiComponent() &&
                   !UiComponent.Instance.IsGameFrozen &&
                   !ScreenFaderComponent.Instance.HasFadeOngoing();
        }

        private GameAction ComputeMoveAction()
        {
            KeyboardManager keyboard = KeyboardManager.Instance;
            GamepadManager gamepad = GamepadManager.Instance;
            bool up = keyboard.IsKeyPressed(KEY_UP) || gamepad.IsButtonPressed(BUTTON_UP);
            bool down = keyboard.IsKeyPressed(KEY_DOWN) || gamepad.IsButtonPressed(BUTTON_DOWN);
            bool left = keyboard.IsKeyPressed(KEY_LEFT) || gamepad.IsButtonPressed(BUTTON_LEFT);
            bool right = keyboard.IsKeyPressed(KEY_RIGHT) || gamepad.IsButtonPressed(BUTTON_RIGHT);
            GameAction action = ComputeMoveKeys(down, up, left, right);
            if (action == null && global::game.Game.UseVirtualGamepad)
            {
                action = VirtualGamepadComponent.Instance.MoveAction;
            }
            return action;
        }

        private void Dispatch(GameAction action)
        {
            // A copy, as listeners may register or unregister while receiving.
            _dispatchListeners.Clear();
            _dispatchListeners.AddRange(_registeredListeners);
            for (int i = 0; i < _dispatchListeners.Count; i++)
            {
                _dispatchListeners[i].ReceiveAction(action);
            }
            _dispatchListeners.Clear();
        }

        private void HandleUi(GameActionUI actionUi)
        {
            Logger.Debug("UI action : {0}", actionUi);
            switch (actionUi)
            {
                case GameActionUI.INGAME_MENU:
                    UiComponent.Instance.ShowInGameMenuIfIngame();
                    break;
                case GameActionUI.INVENTORY:
                    // Closing it goes back to the game.
                    UiComponent.Instance.ShowInventory(() => UiComponent.Instance.HideCurrentComponent());
                    break;
            }
        }

        /// <summary>
        /// Presses are only queued when nothing covers the game at the moment of the press: the key
        /// that closes a screen must not act on the game as well. This listener is registered before
        /// any screen's, so it sees the press while that screen is still shown.
        /// </summary>
        private bool AcceptsPress()
        {
            return Inputable && !UiComponent.Instance.HasCurrentUiComponent() && !UiComponent.Instance.IsGameFrozen &&
                   !CutsceneComponent.Instance.IsPlaying;
        }

        #region IKeyListener

        public void KeyPressed(KeyEvent e)
        {
            if (e.AutoRepeat || !AcceptsPress())
            {
                return;
            }
            if (KEY_MENU.IsTriggeredFor(e))
            {
                _actionUiToDispatch = GameActionUI.INGAME_MENU;
            }
            else if (KEY_INVENTORY.IsTriggeredFor(e))
            {
                _actionUiToDispatch = GameActionUI.INVENTORY;
            }
            else if (KEY_INTERACT.IsTriggeredFor(e))
            {
                _actionToDispatch = GameAction.ActivateObjectAction;
            }
            else if (KEY_PREVIOUS.IsTriggeredFor(e))
            {
                _actionToDispatch = GameAction.NextObject1Action;
            }
        }

        public void KeyLongPressed(KeyEvent e)
        {
        }

        public void KeyReleased(KeyEvent e)
        {
        }

        #endregion

        #region IGamepadListener

        public void ButtonPressed(GamepadEvent gamepadEvent)
        {
            if (gamepadEvent.AutoRepeat || !AcceptsPress())
            {
                return;
            }
            if (BUTTON_MENU.IsTriggeredFor(gamepadEvent))
            {
                _actionUiToDispatch = GameActionUI.INGAME_MENU;
            }
            else if (BUTTON_INVENTORY.IsTriggeredFor(gamepadEvent))
            {
                _actionUiToDispatch = GameActionUI.INVENTORY;
            }
            else if (BUTTON_ACTIVATE.IsTriggeredFor(gamepadEvent))
            {
                _actionToDispatch = GameAction.ActivateObjectAction;
            }
            else if (BUTTON_PREVIOUS.IsTriggeredFor(gamepadEvent))
            {
                _actionToDispatch = GameAction.NextObject1Action;
            }
        }

        public void ButtonLongPressed(GamepadEvent gamepadEvent)
        {
        }

        public void ButtonReleased(GamepadEvent gamepadEvent)
        {
        }

        #endregion
    }
}
