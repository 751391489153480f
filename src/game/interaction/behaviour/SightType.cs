/*
 * Three sight sizes, SHORT through LARGE, valued 0 to 2 by declaration order.
 */
namespace game.interaction.behaviour
{
    public enum SightType
    {
        SHORT, MEDIUM, LARGE
    }

}
