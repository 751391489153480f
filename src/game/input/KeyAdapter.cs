/*
 * Key listener whose three callbacks each forward the event to an optional delegate field, so
 * callers can handle single key events by assigning a lambda instead of subclassing; an unset
 * delegate makes its callback do nothing.
 */
using System;

#nullable enable

namespace game.input {
    public class KeyAdapter : KeyListener {
        
        public Action<KeyEvent>? KeyPressedAction;
        public Action<KeyEvent>? KeyLongPressedAction;
        public Action<KeyEvent>? KeyReleasedAction;

        public override void KeyPressed(KeyEvent e) {
            if (KeyPressedAction != null) KeyPressedAction(e);
        }
        
        public override void KeyLongPressed(KeyEvent e) {
            if (KeyLongPressedAction != null) KeyLongPressedAction(e);
        }
        
        public override void KeyReleased(KeyEvent e) {
            if (KeyReleasedAction != null) KeyReleasedAction(e);
        }
    }
}
