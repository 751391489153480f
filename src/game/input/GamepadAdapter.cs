/*
 * Adapts the listener callbacks to assignable delegates: each override forwards the event to its
 * matching Action field and does nothing while that field is null.
 */
using System;

namespace game.input;

public class GamepadAdapter : GamepadListener
{
    /// <summary>
    /// Public fields, so any caller can replace or clear a handler at any time.
    /// </summary>
    public Action<GamepadEvent> ButtonPressedAction = null;
    public Action<GamepadEvent> ButtonLongPressedAction = null;
    public Action<GamepadEvent> ButtonReleasedAction = null;

    public override void ButtonPressed(GamepadEvent e)
    {
        if (ButtonPressedAction != null)
        {
            ButtonPressedAction(e);
        }
    }

    public override void ButtonLongPressed(GamepadEvent e)
    {
        if (ButtonLongPressedAction != null)
        {
            ButtonLongPressedAction(e);
        }
    }

    public override void ButtonReleased(GamepadEvent e)
    {
        if (ButtonReleasedAction != null)
        {
            ButtonReleasedAction(e);
        }
    }
}
