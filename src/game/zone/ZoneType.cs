/*
 * Three zone roles by declaration order: COLLIDE is 0, HIT is 1 and DEFENSE is 2.
 */
namespace game.zone
{
    public enum ZoneType
    {
        COLLIDE, HIT, DEFENSE
    }
}
