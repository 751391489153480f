namespace game.input.haptic
{
    /// <summary>
    /// Rumble of whatever the player holds: the gamepad when one is in use, otherwise the device
    /// itself vibrates (a phone or tablet played with the on-screen pad).
    /// </summary>
    public static class Haptics
    {
        /// <summary>
        /// Shakes for duration milliseconds at a strength between 0 and 1.
        /// </summary>
        public static void Rumble(int duration, float strength)
        {
            if (GamepadManager.Instance.HasGamepad)
            {
                GamepadManager.Instance.Rumble(duration, strength);
            }
            else if (duration > 0)
            {
                // A vibrator refuses no time at all, which would turn vibration off for good.
                float clamped = strength < 0f ? 0f : strength > 1f ? 1f : strength;
                TouchManager.Instance.Vibrate(duration, (byte)(1 + clamped * 254));
            }
        }
    }
}
