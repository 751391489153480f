/*
 * Four being events valued 0 to 3, with ON_BEFORE_DEATH declared ahead of ON_DEATH.
 */
namespace game.interaction.evnt.being
{
    public enum BeingEventType
    {
        ON_DAMAGE,
        ON_HEAL,
        ON_BEFORE_DEATH,
        ON_DEATH
    }

}
