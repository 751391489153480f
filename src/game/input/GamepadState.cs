/*
 * Holds a snapshot of one gamepad: each control is a GamepadButtonState that pairs a fixed
 * GamepadButton with a Pressed or Released value, and two summary flags sit alongside.
 * GamepadManager resets one shared instance each frame, sets the held entries to Pressed and then
 * walks GamepadButtonStates to turn them into events.
 */
using Microsoft.Xna.Framework.Input;

namespace game.input;

public class GamepadState
{
    public GamepadButtonState A;
    public GamepadButtonState B;
    public GamepadButtonState X;
    public GamepadButtonState Y;
    public GamepadButtonState LB;
    public GamepadButtonState RB;
    public GamepadButtonState LT;
    public GamepadButtonState RT;
    public GamepadButtonState LeftStick;
    public GamepadButtonState RightStick;
    public GamepadButtonState Select;
    public GamepadButtonState Start;
    /// <summary>
    /// Back has its own slot, but the manager's polling records the pad's Back button in Select.
    /// </summary>
    public GamepadButtonState Back;
    public GamepadButtonState Up;
    public GamepadButtonState Down;
    public GamepadButtonState Left;
    public GamepadButtonState Right;

    /// <summary>
    /// Holds the same objects as the named fields, so a write through A is seen when iterating. Its
    /// order is the order in which new press events are built.
    /// </summary>
    public GamepadButtonState[] GamepadButtonStates;

    /// <summary>
    /// Summaries the poller computes after filling the buttons; Reset clears them.
    /// </summary>
    public bool HasPressedButton;
    public bool HasPressedDirection;

    public GamepadState(bool reset = true)
    {
        this.A = new GamepadButtonState(GamepadButton.A);
        this.B = new GamepadButtonState(GamepadButton.B);
        this.X = new GamepadButtonState(GamepadButton.X);
        this.Y = new GamepadButtonState(GamepadButton.Y);
        this.LB = new GamepadButtonState(GamepadButton.LB);
        this.RB = new GamepadButtonState(GamepadButton.RB);
        this.LT = new GamepadButtonState(GamepadButton.LT);
        this.RT = new GamepadButtonState(GamepadButton.RT);
        this.LeftStick = new GamepadButtonState(GamepadButton.LeftStick);
        this.RightStick = new GamepadButtonState(GamepadButton.RightStick);
        this.Select = new GamepadButtonState(GamepadButton.Select);
        this.Start = new GamepadButtonState(GamepadButton.Start);
        this.Back = new GamepadButtonState(GamepadButton.Back);
        this.Up = new GamepadButtonState(GamepadButton.Up);
        this.Down = new GamepadButtonState(GamepadButton.Down);
        this.Left = new GamepadButtonState(GamepadButton.Left);
        this.Right = new GamepadButtonState(GamepadButton.Right);

        this.GamepadButtonStates = new GamepadButtonState[]
        {
            A, B, X, Y, LB, RB, LT, RT, LeftStick, RightStick, Select, Start, Back, Up, Down, Left, Right
        };

        if (reset)
        {
            this.Reset();
        }
    }

    /// <summary>
    /// Needed before each refill, because polling only ever sets entries to Pressed and never sets
    /// them back to Released.
    /// </summary>
    public void Reset()
    {
        this.A.State = ButtonState.Released;
        this.B.State = ButtonState.Released;
        this.X.State = ButtonState.Released;
        this.Y.State = ButtonState.Released;
        this.LB.State = ButtonState.Released;
        this.RB.State = ButtonState.Released;
        this.LT.State = ButtonState.Released;
        this.LeftStick.State = ButtonState.Released;
        this.RightStick.State = ButtonState.Released;
        this.RT.State = ButtonState.Released;
        this.Select.State = ButtonState.Released;
        this.Start.State = ButtonState.Released;
        this.Back.State = ButtonState.Released;
        this.Up.State = ButtonState.Released;
        this.Down.State = ButtonState.Released;
        this.Left.State = ButtonState.Released;
        this.Right.State = ButtonState.Released;

        this.HasPressedButton = false;
        this.HasPressedDirection = false;
    }
}

/// <summary>
/// Pairs a fixed button identity with its mutable state; the identity lets array iteration report
/// which button is down.
/// </summary>
public class GamepadButtonState
{
    public readonly GamepadButton Button;
    public ButtonState State;
        
    public GamepadButtonState(GamepadButton button)
    {
        this.Button = button;
        this.State = ButtonState.Released;
    }
}
