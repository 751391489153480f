/*
 * Keyboard callback contract for pressed, long-pressed and released keys. KeyEvent is a struct
 * passed by value, so fields a callback sets stay local to that call.
 */
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace game.input
{
    /*--------------------------------------------------------------------------
	 * IKeyListener interface define methodes for receiving key events.
	 *------------------------------------------------------------------------*/

    public interface IKeyListener
    {
        void KeyPressed(KeyEvent e);

        void KeyLongPressed(KeyEvent e);

        void KeyReleased(KeyEvent e);
    }
}
