using game.actor;

namespace game.interaction.condition
{
    /// <summary>
    /// Holds the actions to run when one of its sibling conditions fails.
    /// </summary>
    public class ElseCondition : InteractionCondition
    {
        public ElseCondition() : base(ConditionType.CONDITION_ELSE)
        {
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            return true;
        }
    }
}
