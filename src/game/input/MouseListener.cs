/*
 * Mouse listener base with empty virtual callbacks covering each event MouseManager dispatches,
 * plus entered and exited, so a subclass overrides only the events it cares about.
 */
#nullable enable

namespace game.input {
    public class MouseListener : IMouseListener
    {
        public virtual void MousePressed(MouseEvent e) { }
        public virtual void MouseLongPressed(MouseEvent e) { }
        public virtual void MouseReleased(MouseEvent e) { }
        public virtual void MouseClicked(MouseEvent e) { }
        public virtual void MouseDoubleClicked(MouseEvent e) { }
        public virtual void MouseMoved(MouseEvent e) { }
        public virtual void MouseEntered(MouseEvent e) { }
        public virtual void MouseExited(MouseEvent e) { }
        public virtual void MouseScrolled(MouseEvent e) { }
    }
}
