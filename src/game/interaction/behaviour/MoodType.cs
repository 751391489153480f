/*
 * Three moods valued 0 to 2; ConditionType names a matching BEHAVIOUR_IS_ test for each.
 */
namespace game.interaction.behaviour
{
    public enum MoodType
    {
        FRIEND, FOE, OBJECT
    }

}
