namespace game.input
{
    /*--------------------------------------------------------------------------
	 * Hold info on a gamepad button event.
	 *------------------------------------------------------------------------*/

    public struct GamepadEvent
    {
        /// <summary>
        /// Slot of the pad that sent the event.
        /// </summary>
        public int GamepadIndex;

        public GamepadButton Button;

        /// <summary>
        /// Same stages as KeyEvent: Pressed, LongPressed and Released say which stage fired;
        /// AutoRepeat marks the pressed events repeated while the button stays held.
        /// </summary>
        public bool Pressed;
        public bool LongPressed;
        public bool Released;
        public bool AutoRepeat;

        public override string ToString()
        {
            return string.Format("{0} #{1} pressed={2} long={3} released={4} repeat={5}", Button, GamepadIndex, Pressed, LongPressed, Released, AutoRepeat);
        }
    }
}
