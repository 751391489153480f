/*
 * Four light effect kinds, PULSE through BLINK, valued 0 to 3 by declaration order.
 */
namespace game.light
{
    public enum LightFxType
    {
        PULSE, MOVE, COLOR_CHANGE, BLINK
    }

}
