/*
 * Mouse listener that turns each of its nine callbacks into a call of a matching optional delegate
 * field, so a caller can react to single mouse events by assigning lambdas. A callback whose
 * delegate is null does nothing. A subclass can override a callback and still call the base
 * version to keep the delegate running, as the one-shot move adapter in this package does.
 */
using System;

#nullable enable

namespace game.input {
    public class MouseAdapter : MouseListener
    {
        /// <summary>
        /// The fields are public and are read when each callback fires, so reassigning one takes
        /// effect on the next event.
        /// </summary>
        public Action<MouseEvent>? MousePressedAction;
        public Action<MouseEvent>? MouseLongPressedAction;
        public Action<MouseEvent>? MouseReleasedAction;
        public Action<MouseEvent>? MouseClickedAction;
        public Action<MouseEvent>? MouseDoubleClickedAction;
        public Action<MouseEvent>? MouseMovedAction;
        public Action<MouseEvent>? MouseEnteredAction;
        public Action<MouseEvent>? MouseExitedAction;
        public Action<MouseEvent>? MouseScrolledAction;

        public override void MousePressed(MouseEvent e) {
            if (MousePressedAction != null) MousePressedAction(e);
        }
        
        public override void MouseLongPressed(MouseEvent e) {
            if (MouseLongPressedAction != null) MouseLongPressedAction(e);
        }
        
        public override void MouseReleased(MouseEvent e) {
            if (MouseReleasedAction != null) MouseReleasedAction(e);
        }
        
        public override void MouseClicked(MouseEvent e) {
            if (MouseClickedAction != null) MouseClickedAction(e);
        }
        
        public override void MouseDoubleClicked(MouseEvent e) {
            if (MouseDoubleClickedAction != null) MouseDoubleClickedAction(e);
        }
        
        public override void MouseMoved(MouseEvent e) {
            if (MouseMovedAction != null) MouseMovedAction(e);
        }
        
        public override void MouseEntered(MouseEvent e) {
            if (MouseEnteredAction != null) MouseEnteredAction(e);
        }
        
        public override void MouseExited(MouseEvent e) {
            if (MouseExitedAction != null) MouseExitedAction(e);
        }
        
        public override void MouseScrolled(MouseEvent e) {
            if (MouseScrolledAction != null) MouseScrolledAction(e);
        }
    }
}
