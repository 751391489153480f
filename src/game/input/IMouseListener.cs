/*
 * Mouse callback contract of nine methods: press, long press, release, click, double click,
 * scroll, move, enter and exit. Each gets a MouseEvent copy, so changes made inside a callback
 * never reach the caller.
 */
namespace game.input
{
    /*--------------------------------------------------------------------------
	 * IMouseListener interface define methodes for receiving mouse events.
	 *------------------------------------------------------------------------*/

    public interface IMouseListener
    {
        void MousePressed(MouseEvent e);

        void MouseLongPressed(MouseEvent e);

        void MouseReleased(MouseEvent e);

        void MouseClicked(MouseEvent e);

        void MouseDoubleClicked(MouseEvent e);

        void MouseScrolled(MouseEvent e);

        void MouseMoved(MouseEvent e);

        void MouseEntered(MouseEvent e);

        void MouseExited(MouseEvent e);
    }
}
