/*
 * Mutable struct for one mouse event: the framework MouseState, flags for button, move, scroll and
 * long press, and integer values for pointer position, movement deltas and a vertical scroll delta
 * only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.input
{
    /*--------------------------------------------------------------------------
	 * Hold info on a mouse event.
	 *------------------------------------------------------------------------*/

    public struct MouseEvent
    {

        public MouseState MouseState;

        public bool LeftButtonEvent;
        public bool RightButtonEvent;
        public bool MiddleButtonEvent;
        public bool MoveEvent;
        public bool ScrollEvent;

        public bool LongPress;

        public int MoveXDiff;
        public int MoveYDiff;

        public int InputX;
        public int InputY;

        public int ScrollVDiff;

    }

}
