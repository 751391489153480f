/*
 * Combines the key, gamepad, mouse and touch listener contracts, so one implementer must supply
 * every callback from all four, and adds a settable Inputable flag.
 */
using game.manager;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace game.input
{
    /*--------------------------------------------------------------------------
	 * IAllInputListener interface define methodes for receiving all input events.
	 *------------------------------------------------------------------------*/

    public interface IAllInputListener : IKeyListener, IGamepadListener, IMouseListener, ITouchListener
    {

        bool Inputable { get; set; }

    }
}
