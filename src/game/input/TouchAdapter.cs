/*
 * Touch listener that forwards each of its six callbacks to a matching optional delegate field, so
 * callers can handle single touch events by assigning lambdas; a callback whose delegate is null
 * does nothing.
 */
using System;

#nullable enable

namespace game.input {
    public class TouchAdapter : TouchListener
    {
        /// <summary>
        /// TouchManager raises the tap, double tap, hold and scroll callbacks; each delegate is
        /// read when its event fires, so reassigning one affects the next event.
        /// </summary>
        public Action<TouchEvent>? TouchTappedAction;
        public Action<TouchEvent>? TouchDoubleTappedAction;
        public Action<TouchEvent>? TouchScrolledAction;
        public Action<TouchEvent>? TouchHoldAction;
        public Action<TouchEvent>? TouchPressedAction;
        public Action<TouchEvent>? TouchReleasedAction;

        public override void TouchTapped(TouchEvent e) {
            if (TouchTappedAction != null) TouchTappedAction(e);
        }
        
        public override void TouchDoubleTapped(TouchEvent e) {
            if (TouchDoubleTappedAction != null) TouchDoubleTappedAction(e);
        }
        
        public override void TouchScrolled(TouchEvent e) {
            if (TouchScrolledAction != null) TouchScrolledAction(e);
        }
        
        public override void TouchHold(TouchEvent e) {
            if (TouchHoldAction != null) TouchHoldAction(e);
        }
        
        public override void TouchPressed(TouchEvent e) {
            if (TouchPressedAction != null) TouchPressedAction(e);
        }
        
        public override void TouchReleased(TouchEvent e) {
            if (TouchReleasedAction != null) TouchReleasedAction(e);
        }
    }
}
