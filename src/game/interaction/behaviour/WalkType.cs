/*
 * Six walk modes valued 0 to 5, in the same order as the BEHAVIOUR_CHANGE_TO_ actions.
 */
namespace game.interaction.behaviour
{
    public enum WalkType
    {
        STILL, LOOK, WALK_AROUND, WALK_RANDOM, WALK_PATH, INPUT
    }
}
