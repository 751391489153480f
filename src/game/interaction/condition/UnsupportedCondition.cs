using game.actor;

namespace game.interaction.condition
{
    /// <summary>
    /// A condition whose type has no implementation: it always fails.
    /// </summary>
    public class UnsupportedCondition : InteractionCondition
    {
        public UnsupportedCondition(string typeName) : base(typeName)
        {
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            return false;
        }
    }
}
