/*
 * Mutable struct for one key event: the key, its phase flags, auto-repeat, a Consumed flag and the
 * Shift, Ctrl and Alt states. default(KeyEvent) has every flag false and Key as Keys.None.
 */
using Microsoft.Xna.Framework.Input;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Microsoft.Xna.Framework;

namespace game.input
{
    /*--------------------------------------------------------------------------
	 * Hold info on a key event.
	 *------------------------------------------------------------------------*/

    public struct KeyEvent
    {
        public Keys Key;

        public bool Pressed;
        public bool LongPressed;
        public bool Released;

        public bool AutoRepeat;

        public bool Consumed;

        public bool ShiftDown;
        public bool CtrlDown;
        public bool AltDown;

    }

}
