namespace game.input.haptic
{
    /// <summary>
    /// Haptic feedback on whatever the player holds: the gamepad rumbles when one is in use,
    /// otherwise the device itself vibrates (phones and tablets).
    /// </summary>
    public static class Haptics
    {
        /// <summary>
        /// A short tick, e.g. when an on-screen button is pressed.
        /// </summary>
        public static void Tick()
        {
            if (GamepadManager.Instance.HasGamepad)
            {
                GamepadManager.Instance.Rumble(30, 0.2f);
            }
            else
            {
                TouchManager.Instance.Haptic();
            }
        }

        /// <summary>
        /// Shakes for duration milliseconds at a strength between 0 and 1.
        /// </summary>
        public static void Rumble(int duration, float strength)
        {
            if (GamepadManager.Instance.HasGamepad)
            {
                GamepadManager.Instance.Rumble(duration, strength);
            }
            else
            {
                float clamped = strength < 0f ? 0f : strength > 1f ? 1f : strength;
                TouchManager.Instance.Vibrate(duration, (byte)(1 + clamped * 254));
            }
        }
    }
}
