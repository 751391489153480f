/*
 * Base listener whose three callbacks do nothing, so subclasses override only the events they
 * need.
 */
namespace game.input;

public class GamepadListener : IGamepadListener
{
    public virtual void ButtonPressed(GamepadEvent gamepadEvent)
    {
    }

    public virtual void ButtonLongPressed(GamepadEvent gamepadEvent)
    {
    }

    public virtual void ButtonReleased(GamepadEvent gamepadEvent)
    {
    }
}
