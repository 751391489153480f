/*
 * Contravariant callback that maps a condition and an actor to a bool.
 */
namespace game.interaction.condition.advanced
{
    public delegate bool JavaConditionTest<in TCondition, in TActor>(TCondition condition, TActor actor);

}
