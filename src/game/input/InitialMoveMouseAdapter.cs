using System;

#nullable enable

namespace game.input {
    /*
     * Adapter that resets internal state on "dialog" reopen.
     */
    public class InitialMoveMouseAdapter : MouseAdapter
    {
        /// <summary>
        /// Invoked on the first move after construction or Reset, before the normal move delegate
        /// runs.
        /// </summary>
        private readonly Action? _action;
        private Boolean _moveFlag;

        public InitialMoveMouseAdapter(Action? action)
        {
            _action = action;
        }
        
        /// <summary>
        /// The one-shot action runs before the base handler, so it sees the state from before the
        /// first move is handled.
        /// </summary>
        public override void MouseMoved(MouseEvent e)
        {
            if (!_moveFlag) {
                _moveFlag = true;
                if (_action != null) _action();
            }
            
            base.MouseMoved(e);
        }

        /// <summary>
        /// Call when the owning view is shown again so its first move triggers the action again.
        /// </summary>
        public void Reset()
        {
            // action is only triggered once ! after reset it is triggered again
            _moveFlag = false;
        }
    }
}
