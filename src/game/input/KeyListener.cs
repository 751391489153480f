/*
 * Key listener base whose callbacks all do nothing until a subclass overrides them.
 */
#nullable enable

namespace game.input {
    public class KeyListener : IKeyListener
    {
        public virtual void KeyPressed(KeyEvent e) { }
        public virtual void KeyLongPressed(KeyEvent e) { }
        public virtual void KeyReleased(KeyEvent e) { }
    }
}
