namespace game.input
{
    /// <summary>
    /// Logical gamepad buttons, whatever the pad family. The D-pad directions are also pressed by
    /// the left stick; LT and RT are the triggers pushed past the deadzone.
    /// </summary>
    public enum GamepadButton
    {
        A,
        B,
        X,
        Y,
        LB,
        RB,
        LT,
        RT,
        LeftStick,
        RightStick,
        Select,
        Start,
        Back,
        Up,
        Down,
        Left,
        Right
    }
}
