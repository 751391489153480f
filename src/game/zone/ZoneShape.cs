/*
 * Four zone shapes by declaration order, from SQUARE at 0 to TRIANGLE at 3.
 */
namespace game.zone
{
    public enum ZoneShape
    {
        SQUARE, CIRCLE, TILE, TRIANGLE
    }
}
