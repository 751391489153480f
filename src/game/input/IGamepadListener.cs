/*
 * Gamepad callback contract with separate methods for a button press, a long press and a release,
 * each receiving a GamepadEvent. IAllInputListener inherits it.
 */
namespace game.input
{
    /*--------------------------------------------------------------------------
	 * IGamepadListener interface define methodes for receiving gamepad events.
	 *------------------------------------------------------------------------*/

    public interface IGamepadListener
    {
        void ButtonPressed(GamepadEvent gamepadEvent);

        void ButtonLongPressed(GamepadEvent gamepadEvent);

        void ButtonReleased(GamepadEvent gamepadEvent);
    }
}
