/*
 * Mutable struct for one touch event: the framework TouchLocation, click, move, scroll and
 * long-touch flags, and the input position. Unlike MouseEvent, it carries both horizontal and
 * vertical scroll deltas.
 */
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace game.input
{
    /*--------------------------------------------------------------------------
	 * Hold info on a touch event.
	 *------------------------------------------------------------------------*/

    public struct TouchEvent
    {
        public TouchLocation TouchLocation;

        public bool ClickEvent;
        public bool MoveEvent;
        public bool ScrollEvent;
        public bool LongTouch;

        public int InputX;
        public int InputY;

        public int ScrollHDiff;
        public int ScrollVDiff;

    }

}
