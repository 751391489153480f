/*
 * Touch listener base with empty virtual callbacks, so a subclass overrides only the touch events
 * it needs and the rest do nothing.
 */
#nullable enable

namespace game.input {
    public class TouchListener : ITouchListener
    {
        public virtual void TouchTapped(TouchEvent e) { }
        public virtual void TouchDoubleTapped(TouchEvent e) { }
        public virtual void TouchScrolled(TouchEvent e) { }
        public virtual void TouchHold(TouchEvent e) { }
        public virtual void TouchPressed(TouchEvent e) { }
        public virtual void TouchReleased(TouchEvent e) { }
    }
}
