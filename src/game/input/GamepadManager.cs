/*
 * Polls one chosen MonoGame gamepad each frame and turns its buttons, triggers and left stick into
 * a per-button pressed or released state. It then compares that state with the buttons held last
 * frame to produce press, auto-repeat, long-press and release events for registered listeners.
 * ListGamepads must run first, because it is what marks a pad as detected; only then does Update
 * pick the first connected pad on which a button is held. Update polls that pad through
 * UpdateState, builds and dispatches the events, and drives rumble. The held and long-held lists
 * it keeps also answer the IsButtonPressed and IsButtonLongPressed queries between frames.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.ui;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.input;
using Gamepad = Microsoft.Xna.Framework.Input.GamePad;

public class GamepadManager
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(GamepadManager));

    /// <summary>
    /// Trigger and stick threshold. The constructor overwrites it with 0.4 when the singleton is
    /// built, so 0.4 is the value the polling code compares against.
    /// </summary>
    private static float GAMEPAD_DEADZONE = 0.2f;
    /// <summary>
    /// IsDirectionStrong compares the frame's largest absolute left-stick axis with this; 0.8
    /// passes, 0.6 does not.
    /// </summary>
    private static float GAMEPAD_RUNZONE = 0.7f;
    /// <summary>
    /// Milliseconds a button must stay held before its long-press event fires, counted from the
    /// frame after its first press.
    /// </summary>
    private static int GAMEPAD_LONG_PRESS_TIME = 400;

    /// <summary>
    /// Set true only by ListGamepads and cleared on disconnect; pad selection in UpdateState waits
    /// until it is true.
    /// </summary>
    private bool _gamepadDetected = false;
    private bool _xbox = false;
    private bool _ps = false;
    private bool _switch = false;

    public bool Enabled { get; set; }

    /// <summary>
    /// Index of the pad in use, or -1 while none is chosen; while it is -1, Update builds no events
    /// and drives no rumble.
    /// </summary>
    private int _gamepadIndex = -1;
    /// <summary>
    /// Reused every frame: UpdateState resets and refills it, then Update reads it.
    /// </summary>
    private GamepadState _gamepadState = new GamepadState();

    private readonly List<IGamepadListener> _listeners = new(16);
    /// <summary>
    /// Hold time per button in milliseconds; it is reset to 0 when the button is released.
    /// </summary>
    private readonly Dictionary<GamepadButton, int> _pressedTimeButtons;
    /// <summary>
    /// Buttons held as of the last Update; each appears once, because it is added only after a
    /// Contains check fails.
    /// </summary>
    private List<GamepadButton> _pressedButtons = new(16);
    /// <summary>
    /// Scratch list: it starts each frame as a copy of the held buttons and loses every button
    /// still down, leaving only those released this frame.
    /// </summary>
    private List<GamepadButton> _releasedButtons = new(16);
    /// <summary>
    /// Buttons whose hold crossed the long-press time and which are still down; IsButtonLongPressed
    /// reads this.
    /// </summary>
    private List<GamepadButton> _longPressedButtons = new(16);

    /// <summary>
    /// Per-frame event buffers, cleared at the start of each Update that has a chosen pad.
    /// </summary>
    private List<GamepadEvent> _pressedEvents = new(16);
    private List<GamepadEvent> _releasedEvents = new(16);
    private List<GamepadEvent> _longPressedEvents = new(16);

    /// <summary>
    /// Largest absolute left-stick axis beyond the dead zone this frame; Update zeroes it before
    /// polling.
    /// </summary>
    private float _directionStrength;

    private float _rumbleStrength;
    /// <summary>
    /// Milliseconds of rumble left; Update counts it down by the frame time.
    /// </summary>
    private int _rumbleRemainingTime;

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode builds the single instance once, on first access to
    /// Instance, even if several threads reach it together.
    /// </summary>
    private static readonly Lazy<GamepadManager> Lazy = new(() => new GamepadManager());

    public static GamepadManager Instance => GamepadManager.Lazy.Value;

    private GamepadManager()
    {
        Enabled = true;
        GAMEPAD_DEADZONE = 0.4f;

        // Seeds a zero hold time for every GamepadButton value so the indexer in Update never
        // meets a missing key.
        _pressedTimeButtons = new Dictionary<GamepadButton, int>();
        foreach (object o in Enum.GetValues(typeof(GamepadButton)))
        {
            _pressedTimeButtons[(GamepadButton)o] = 0;
        }
    }

    /// <summary>
    /// Scans 16 slots and logs each connected pad when log is true. Finding any connected pad sets
    /// the detected flag, and this method never clears it.
    /// </summary>
    public void ListGamepads(bool log = true)
    {
        if (log)
        {
            Logger.Info("Listing Gamepads : ");
        }

        for (var i = 0; i < 16; i++)
        {
            GamePadState gamePad = Gamepad.GetState(i);
            GamePadCapabilities gamePadCapabilities = Gamepad.GetCapabilities(i);

            if (IsConnected(gamePad, gamePadCapabilities))
            {
                if (log)
                {
                    Logger.Info("#{0} {1} ({2}) as {3}", i, gamePadCapabilities.DisplayName, gamePadCapabilities.Identifier, gamePadCapabilities.GamePadType);
                }
                this._gamepadDetected = true;
            }
        }

        if (log)
        {
            Logger.Info("Listing Gamepads done");
        }

        if (this._gamepadDetected == false)
        {
            if (log)
            {
                Logger.Info("No Gamepad detected");
            }
        }
        else
        {
            // Nothing sets the family flags (Xbox, Switch, PS), so this logs an empty mode.
            Logger.Info("Gamepad mode : {0}{1}{2}", this.IsXbox ? "Xbox" : "", this.IsSwitch ? "Switch" : "", this.IsPS ? "PS" : "");
        }

        // The Xbox legends are the fallback; the branches below override them for the Switch or PS
        // families.
        InputComponent.BUTTON_UI_SELECT.TextureLegendName = "ui_gamepad_button_xboxone_a";
        InputComponent.BUTTON_UI_BACK.TextureLegendName = "ui_gamepad_button_xboxone_b";

        if (this.IsSwitch)
        {
            InputComponent.BUTTON_UI_SELECT.TextureLegendName = "ui_gamepad_button_switch_a";
            InputComponent.BUTTON_UI_BACK.TextureLegendName = "ui_gamepad_button_switch_b";
        }
        else if (this.IsPS)
        {
            InputComponent.BUTTON_UI_SELECT.TextureLegendName = "ui_gamepad_button_ps4_x";
            InputComponent.BUTTON_UI_BACK.TextureLegendName = "ui_gamepad_button_ps4_circle";
        }
    }

    /// <summary>
    /// Order matters: the stick strength is zeroed before UpdateState so that only this frame's
    /// stick values feed IsDirectionStrong, and events are built only after polling, from the fresh
    /// state.
    /// </summary>
    public void Update(int elapsedMilliseconds)
    {
        this._directionStrength = 0f;
        this.UpdateState();

        // With no chosen pad (none detected yet, or just disconnected) there are no events,
        // listener calls or rumble this frame.
        if (this._gamepadIndex != -1)
        {
            this._pressedEvents.Clear();
            this._longPressedEvents.Clear();
            this._releasedEvents.Clear();

            // Every button held last frame is first presumed released; the loop below strikes out
            // each one still down, so whatever remains was let go this frame.
            this._releasedButtons.Clear();
            this._releasedButtons.AddRange(this._pressedButtons);

            for (var index = 0; index < this._gamepadState.GamepadButtonStates.Length; index++)
            {
                GamepadButtonState gamepadButtonState = this._gamepadState.GamepadButtonStates[index];
                if (gamepadButtonState.State == ButtonState.Pressed)
                {
                    GamepadButton button = gamepadButtonState.Button;
                    this._releasedButtons.Remove(button);

                    // Held since an earlier frame, so the frame time is added to its counter. The
                    // counter stays 0 on the first press frame, because time only accrues here.
                    if (this._pressedButtons.Contains(button))
                    {
                        if (LogManager.IsTrace)
                        {
                            Logger.Trace("Button {0} was already pressed", button);
                        }

                        int msElapsed = this._pressedTimeButtons[button];
                        int msElapsedNew = msElapsed + elapsedMilliseconds;
                        this._pressedTimeButtons[button] = msElapsedNew;

                        // Fires the long press exactly once, on the frame the counter crosses 400
                        // ms. With 16 ms frames the counter reads 384 and then 400 on the 25th
                        // held frame after the first, so the event fires there and never again
                        // during that hold.
                        if (msElapsed < GAMEPAD_LONG_PRESS_TIME && msElapsedNew >= GAMEPAD_LONG_PRESS_TIME)
                        {
                            this._longPressedButtons.Add(button);
                            this._longPressedEvents.Add(new GamepadEvent
                            {
                                GamepadIndex = this._gamepadIndex,
                                Button = button,
                                Pressed = true,
                                LongPressed = true,
                                Released = false,
                                AutoRepeat = false
                            });
                        }

                        // A held button also yields a pressed event every frame, flagged
                        // AutoRepeat and carrying LongPressed once the threshold is reached, so
                        // listeners must check AutoRepeat to tell a new press from a held one.
                        this._pressedEvents.Add(new GamepadEvent
                        {
                            GamepadIndex = this._gamepadIndex,
                            Button = button,
                            Pressed = true,
                            LongPressed = msElapsedNew >= GAMEPAD_LONG_PRESS_TIME,
                            Released = false,
                            AutoRepeat = true
                        });
                    }
                    else
                    {
                        if (LogManager.IsTrace)
                        {
                            Logger.Trace("Button {0} is newly pressed", button);
                        }

                        // First frame down: the button is recorded as held and gets a plain
                        // pressed event, with no hold time yet.
                        this._pressedButtons.Add(gamepadButtonState.Button);
                        this._pressedEvents.Add(new GamepadEvent
                        {
                            GamepadIndex = this._gamepadIndex,
                            Button = button,
                            Pressed = true,
                            LongPressed = false,
                            Released = false,
                            AutoRepeat = false
                        });
                    }
                }
            }

            // Buttons that were down last frame but are not now; resetting the hold counter here
            // makes the next press start again from 0.
            for (int i = 0; i < this._releasedButtons.Count; i++)
            {
                GamepadButton button = this._releasedButtons[i];
                if (this._pressedButtons.Remove(button))
                {
                    if (LogManager.IsTrace)
                    {
                        Logger.Trace("Button {0} is released", button);
                    }


                    this._pressedTimeButtons[button] = 0;
                    this._releasedEvents.Add(new GamepadEvent
                    {
                        GamepadIndex = this._gamepadIndex,
                        Button = button,
                        Pressed = false,
                        LongPressed = false,
                        Released = true,
                        AutoRepeat = false
                    });
                }

                // A button that reached a long press gets a second release event, with LongPressed
                // set, after the plain one, and leaves the long-pressed list.
                if (this._longPressedButtons.Remove(button))
                {
                    if (LogManager.IsTrace)
                    {
                        Logger.Trace("Long Button {0} is released", button);
                    }

                    this._releasedEvents.Add(new GamepadEvent
                    {
                        GamepadIndex = this._gamepadIndex,
                        Button = button,
                        Pressed = false,
                        LongPressed = true,
                        Released = true,
                        AutoRepeat = false
                    });
                }
            }

            // Disabling only mutes dispatch: the held lists, timers and long-press tracking keep
            // updating, so IsButtonPressed still reflects the pad.
            if (this.Enabled)
            {
                // Each listener gets all of this frame's releases first, then the presses, then
                // the long presses, before the next listener is called.
                for (int listenerIndex = 0; listenerIndex < this._listeners.Count; listenerIndex++)
                {
                    IGamepadListener listener = this._listeners[listenerIndex];

                    for (int eventIndex = 0; eventIndex < this._releasedEvents.Count; eventIndex++)
                    {
                        listener.ButtonReleased(this._releasedEvents[eventIndex]);
                    }

                    for (int eventIndex = 0; eventIndex < this._pressedEvents.Count; eventIndex++)
                    {
                        listener.ButtonPressed(this._pressedEvents[eventIndex]);
                    }

                    for (int eventIndex = 0; eventIndex < this._longPressedEvents.Count; eventIndex++)
                    {
                        listener.ButtonLongPressed(this._longPressedEvents[eventIndex]);
                    }
                }
            }

            // Counts rumble down while both time and strength are positive, and otherwise zeroes
            // both. Rumble(300, 0.5) at 16 ms frames goes 284, 268 and so on down to -4 on the
            // 19th frame, still vibrating at 0.5 that frame; the next frame takes the else branch
            // and stops it.
            if (this._rumbleRemainingTime > 0 && this._rumbleStrength > 0f)
            {
                this._rumbleRemainingTime -= elapsedMilliseconds;
            }
            else
            {
                this._rumbleRemainingTime = 0;
                this._rumbleStrength = 0f;
            }

            // Vibration is re-sent every frame, with both motors at the same strength, and only
            // while the pad reports connected.
            GamePadState gamePad = Gamepad.GetState(this._gamepadIndex);
            GamePadCapabilities gamePadCapabilities = Gamepad.GetCapabilities(this._gamepadIndex);

            if (IsConnected(gamePad, gamePadCapabilities))
            {
                Gamepad.SetVibration(this._gamepadIndex, this._rumbleStrength, this._rumbleStrength);
            }
        }
    }

    /// <summary>
    /// Rebuilds _gamepadState from scratch each frame. If a pad is known to exist but none is
    /// chosen, the first connected slot with any listed input down becomes the active pad. That
    /// slot is polled in the same call, so the press that selected it is seen this frame.
    /// </summary>
    private void UpdateState()
    {
        this._gamepadState.Reset();

        if (this._gamepadDetected && this._gamepadIndex == -1)
        {
            // The search covers one slot per PlayerIndex name.
            var playerIndexNames = Enum.GetNames(typeof(PlayerIndex));
            for (var i = 0; i < playerIndexNames.Length; i++)
            {
                GamePadState gamepadState = Gamepad.GetState(i);
                GamePadCapabilities gamePadCapabilities = Gamepad.GetCapabilities(i);

                if (IsConnected(gamepadState, gamePadCapabilities))
                {
                    // Thumbstick deflection counts here through MonoGame's thumbstick direction
                    // values in Buttons, so pushing a stick is enough to select a pad.
                    if (gamepadState.IsButtonDown(Buttons.A) ||
                        gamepadState.IsButtonDown(Buttons.B) ||
                        gamepadState.IsButtonDown(Buttons.X) ||
                        gamepadState.IsButtonDown(Buttons.Y) ||
                        gamepadState.IsButtonDown(Buttons.DPadDown) ||
                        gamepadState.IsButtonDown(Buttons.DPadUp) ||
                        gamepadState.IsButtonDown(Buttons.DPadLeft) ||
                        gamepadState.IsButtonDown(Buttons.DPadRight) ||
                        gamepadState.IsButtonDown(Buttons.RightTrigger) ||
                        gamepadState.IsButtonDown(Buttons.RightThumbstickDown) ||
                        gamepadState.IsButtonDown(Buttons.RightThumbstickLeft) ||
                        gamepadState.IsButtonDown(Buttons.RightThumbstickRight) ||
                        gamepadState.IsButtonDown(Buttons.RightThumbstickUp) ||
                        gamepadState.IsButtonDown(Buttons.LeftTrigger) ||
                        gamepadState.IsButtonDown(Buttons.LeftThumbstickDown) ||
                        gamepadState.IsButtonDown(Buttons.LeftThumbstickLeft) ||
                        gamepadState.IsButtonDown(Buttons.LeftThumbstickRight) ||
                        gamepadState.IsButtonDown(Buttons.LeftThumbstickUp) ||
                        gamepadState.IsButtonDown(Buttons.LeftShoulder) ||
                        gamepadState.IsButtonDown(Buttons.RightShoulder) ||
                        gamepadState.IsButtonDown(Buttons.Back) ||
                        gamepadState.IsButtonDown(Buttons.Start)
                       )
                    {
                        Logger.Info("Initialized Gamepad index to {0} : {1}", i, gamePadCapabilities.DisplayName);
                        if (this._xbox)
                        {
                            Logger.Info("> identified as Xbox gamepad");
                        }
                        else if (this._ps)
                        {
                            Logger.Info("> identified as PS gamepad");
                        }
                        else if (this._switch)
                        {
                            Logger.Info("> identified as Switch gamepad");
                        }
                        else
                        {
                            Logger.Info("> gamepad type not identified");
                        }

                        this._gamepadIndex = i;
                        break;
                    }
                }
            }
        }

        // With no pad chosen, the state stays fully released.
        if (this._gamepadIndex == -1)
        {
            return;
        }

        this.UpdateState(this._gamepadIndex, this._gamepadState, true);
    }

    /// <summary>
    /// Copies one pad's input into stateToUpdate and only ever sets entries to Pressed, so the
    /// caller must reset the state first. If checkDisconnection is set and either the state or the
    /// capabilities report disconnected, it forgets the pad, clears the detected flag (so
    /// ListGamepads must run again before a pad can be reselected), asks the UI to show the in-game
    /// menu and returns with the state left released.
    /// </summary>
    private void UpdateState(int gamepadIndex, GamepadState stateToUpdate, bool checkDisconnection = true)
    {
        GamePadState gamePad = Gamepad.GetState(gamepadIndex);
        GamePadCapabilities gamePadCapabilities = Gamepad.GetCapabilities(gamepadIndex);

        if (checkDisconnection && IsDisconnected(gamePad, gamePadCapabilities))
        {
            Logger.Info("Gamepad with index {0} has been disconnected", gamepadIndex);

            this._gamepadIndex = -1;
            this._gamepadDetected = false;

            UiComponent.Instance.ShowInGameMenuIfIngame();
            return;
        }

        // Each input is read only when the capabilities report it, so absent controls stay
        // released.
        if (gamePadCapabilities.HasAButton)
        {
            if (gamePad.Buttons.A == ButtonState.Pressed)
            {
                stateToUpdate.A.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasBButton)
        {
            if (gamePad.Buttons.B == ButtonState.Pressed)
            {
                stateToUpdate.B.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasXButton)
        {
            if (gamePad.Buttons.X == ButtonState.Pressed)
            {
                stateToUpdate.X.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasYButton)
        {
            if (gamePad.Buttons.Y == ButtonState.Pressed)
            {
                stateToUpdate.Y.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasLeftShoulderButton)
        {
            if (gamePad.Buttons.LeftShoulder == ButtonState.Pressed)
            {
                stateToUpdate.LB.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasRightShoulderButton)
        {
            if (gamePad.Buttons.RightShoulder == ButtonState.Pressed)
            {
                stateToUpdate.RB.State = ButtonState.Pressed;
            }
        }

        // An analog trigger counts as pressed once it is pulled to the dead zone or beyond; 0.4
        // counts, 0.39 does not.
        if (gamePadCapabilities.HasLeftTrigger)
        {
            if (gamePad.Triggers.Left >= GAMEPAD_DEADZONE)
            {
                stateToUpdate.LT.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasRightTrigger)
        {
            if (gamePad.Triggers.Right >= GAMEPAD_DEADZONE)
            {
                stateToUpdate.RT.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasLeftStickButton)
        {
            if (gamePad.Buttons.LeftStick == ButtonState.Pressed)
            {
                stateToUpdate.LeftStick.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasRightStickButton)
        {
            if (gamePad.Buttons.RightStick == ButtonState.Pressed)
            {
                stateToUpdate.RightStick.State = ButtonState.Pressed;
            }
        }

        // The pad's Back button is recorded in the Select slot.
        if (gamePadCapabilities.HasBackButton)
        {
            if (gamePad.Buttons.Back == ButtonState.Pressed)
            {
                stateToUpdate.Select.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasStartButton)
        {
            if (gamePad.Buttons.Start == ButtonState.Pressed)
            {
                stateToUpdate.Start.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasDPadUpButton)
        {
            if (gamePad.DPad.Up == ButtonState.Pressed)
            {
                stateToUpdate.Up.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasDPadDownButton)
        {
            if (gamePad.DPad.Down == ButtonState.Pressed)
            {
                stateToUpdate.Down.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasDPadLeftButton)
        {
            if (gamePad.DPad.Left == ButtonState.Pressed)
            {
                stateToUpdate.Left.State = ButtonState.Pressed;
            }
        }

        if (gamePadCapabilities.HasDPadRightButton)
        {
            if (gamePad.DPad.Right == ButtonState.Pressed)
            {
                stateToUpdate.Right.State = ButtonState.Pressed;
            }
        }

        // Left-stick Y beyond the dead zone presses Down or Up, on top of any D-pad press, and
        // feeds the frame's direction strength. Y = -0.8 presses Down and sets the strength to
        // 0.8; Y = -0.3 does nothing.
        if (gamePadCapabilities.HasLeftYThumbStick)
        {
            if (gamePad.ThumbSticks.Left.Y < -GAMEPAD_DEADZONE)
            {
                stateToUpdate.Down.State = ButtonState.Pressed;
                this.UpdateDirectionStrength(gamePad.ThumbSticks.Left.Y);
            }

            if (gamePad.ThumbSticks.Left.Y > GAMEPAD_DEADZONE)
            {
                stateToUpdate.Up.State = ButtonState.Pressed;
                this.UpdateDirectionStrength(gamePad.ThumbSticks.Left.Y);
            }
        }

        // X works the same way. A diagonal can press two directions, and the strength keeps the
        // larger axis, so X = 0.5 with Y = -0.8 still leaves 0.8.
        if (gamePadCapabilities.HasLeftXThumbStick)
        {
            if (gamePad.ThumbSticks.Left.X < -GAMEPAD_DEADZONE)
            {
                stateToUpdate.Left.State = ButtonState.Pressed;
                this.UpdateDirectionStrength(gamePad.ThumbSticks.Left.X);
            }

            if (gamePad.ThumbSticks.Left.X > GAMEPAD_DEADZONE)
            {
                stateToUpdate.Right.State = ButtonState.Pressed;
                this.UpdateDirectionStrength(gamePad.ThumbSticks.Left.X);
            }
        }

        // Relies on ButtonState.Released being 0 and Pressed being 1, so the sum counts held
        // buttons; directions are left out here and summed below.
        stateToUpdate.HasPressedButton = (int)stateToUpdate.A.State + (int)stateToUpdate.B.State + (int)stateToUpdate.X.State +
                                         (int)stateToUpdate.Y.State + (int)stateToUpdate.LeftStick.State +
                                         (int)stateToUpdate.RightStick.State + (int)stateToUpdate.Select.State +
                                         (int)stateToUpdate.Start.State + (int)stateToUpdate.LB.State + (int)stateToUpdate.RB.State +
                                         (int)stateToUpdate.LT.State + (int)stateToUpdate.RT.State >= 1;
        // True when any direction is held, one alone or two for a diagonal.
        stateToUpdate.HasPressedDirection = (int)stateToUpdate.Up.State + (int)stateToUpdate.Down.State + (int)stateToUpdate.Left.State +
                                            (int)stateToUpdate.Right.State >= 1;
    }

    /// <summary>
    /// Keeps the largest absolute axis seen since Update zeroed it; dropping the sign makes left
    /// and down count the same as right and up.
    /// </summary>
    private void UpdateDirectionStrength(float strength)
    {
        strength = Math.Abs(strength);
        if (strength > this._directionStrength)
        {
            this._directionStrength = strength;
        }
    }

    /// <summary>
    /// Adding a listener that is already present does nothing; the argument is returned either way.
    /// </summary>
    public IGamepadListener AddListener(IGamepadListener listener)
    {
        if (!this._listeners.Contains(listener))
        {
            this._listeners.Add(listener);
        }

        return listener;
    }

    /// <summary>
    /// Returns false if the listener was not registered.
    /// </summary>
    public bool RemoveListener(IGamepadListener listener)
    {
        return this._listeners.Remove(listener);
    }

    /// <summary>
    /// True from the frame a button is first seen down until the frame its release is processed.
    /// </summary>
    public bool IsButtonPressed(GamepadButton button)
    {
        for (var index = 0; index < this._pressedButtons.Count; index++)
        {
            if (this._pressedButtons[index] == button)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True if any of the binding's three gamepad buttons is held.
    /// </summary>
    public bool IsButtonPressed(InputComponent.Button button)
    {
        return
            this.IsButtonPressed(button.Button1) ||
            this.IsButtonPressed(button.Button2) ||
            this.IsButtonPressed(button.Button3);
    }

    /// <summary>
    /// True from the frame the hold crosses 400 ms until the button's release is processed.
    /// </summary>
    public bool IsButtonLongPressed(GamepadButton button)
    {
        for (var index = 0; index < this._longPressedButtons.Count; index++)
        {
            if (this._longPressedButtons[index] == button)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsButtonLongPressed(InputComponent.Button button)
    {
        return
            this.IsButtonLongPressed(button.Button1) ||
            this.IsButtonLongPressed(button.Button2) ||
            this.IsButtonLongPressed(button.Button3);
    }

    /// <summary>
    /// Reflects only the last Update, because the strength is zeroed at its start.
    /// </summary>
    public bool IsDirectionStrong()
    {
        return this._directionStrength >= GAMEPAD_RUNZONE;
    }

    /// <summary>
    /// Replaces any rumble in progress; the motors change on the next Update, and only if a pad is
    /// chosen. A zero duration or strength stops rumble on that Update.
    /// </summary>
    public void Rumble(int duration, float strength)
    {
        this._rumbleRemainingTime = duration;
        this._rumbleStrength = strength;
    }

    /// <summary>
    /// Takes effect on the next Update, which then sends zero vibration.
    /// </summary>
    public void ForceStopRumble()
    {
        this._rumbleRemainingTime = 0;
        this._rumbleStrength = 0f;
    }

    /// <summary>
    /// True once ListGamepads has found a connected pad, until a disconnect clears it.
    /// </summary>
    public bool HasGamepad => this._gamepadDetected;

    /// <summary>
    /// Builds a text key from the input name and the pad family. For example, "jump" on a Switch
    /// pad gives "input.gamepad.jump.switch", and on any pad not flagged Switch or PS the suffix is
    /// "default".
    /// </summary>
    public string GetButtonBindingText(string input)
    {
        var type = "default";
        if (this.IsSwitch)
        {
            type = "switch";
        }
        else if (this.IsPS)
        {
            type = "ps";
        }

        return String.Format("input.gamepad.{0}.{1}", input, type);
    }

    /// <summary>
    /// Picks the controller picture by pad family, with the Xbox texture as the fallback.
    /// </summary>
    public game.texture.Texture GetGamepadTexture()
    {
        var texture = "ui_gamepad_xbone";
        if (this.IsSwitch)
        {
            texture = "ui_gamepad_switch_console";
        }
        else if (this.IsPS)
        {
            texture = "ui_gamepad_ps4";
        }

        return game.texture.TextureManager.Instance.GetTexture(texture);
    }

    public bool IsXbox => this._xbox;
    public bool IsPS => this._ps;
    public bool IsSwitch => this._switch;

    /// <summary>
    /// Both the state and the capabilities must report connected; IsDisconnected is the exact
    /// negation of this.
    /// </summary>
    private bool IsConnected(GamePadState state, GamePadCapabilities cap)
    {
        return state.IsConnected && cap.IsConnected;
    }

    private bool IsDisconnected(GamePadState state, GamePadCapabilities cap)
    {
        return state.IsConnected == false || cap.IsConnected == false;
    }
}
