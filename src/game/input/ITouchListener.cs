/*
 * Touch callback contract of six methods: tap, double tap, scroll, hold, press and release. Each
 * is handed its own copy of the TouchEvent struct, because it is passed by value.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace game.input
{
    /*--------------------------------------------------------------------------
	 * ITouchListener interface define methodes for receiving touch events.
	 *------------------------------------------------------------------------*/

    public interface ITouchListener
    {
        void TouchTapped(TouchEvent e);

        void TouchDoubleTapped(TouchEvent e);

        void TouchScrolled(TouchEvent e);

        void TouchHold(TouchEvent e);

        void TouchPressed(TouchEvent e);

        void TouchReleased(TouchEvent e);

    }
}
