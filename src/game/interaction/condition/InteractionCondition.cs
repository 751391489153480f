using game.actor;
using game.xml;

namespace game.interaction.condition
{
    /// <summary>
    /// A test on the game's state. The actions next to a condition run only when all of their
    /// conditions hold. negate="true" inverts any condition.
    /// </summary>
    public abstract class InteractionCondition : Interaction
    {
        protected InteractionCondition(ConditionType conditionType) : base(conditionType.ToString())
        {
            ConditionType = conditionType;
        }

        /// <summary>
        /// For a condition type name that ConditionType may not hold.
        /// </summary>
        protected InteractionCondition(string typeName) : base(typeName)
        {
            ConditionType = System.Enum.TryParse(typeName, out ConditionType type) ? type : ConditionType.CONDITION_ELSE;
        }

        public ConditionType ConditionType { get; }

        public bool Negate { get; set; }

        public override bool Resolvable => false;

        public override void ImportAttributes(Xmlnode node)
        {
            Negate = node.GetBoolAttribute("negate", false);
        }

        public bool Test(Actor activator, Actor activated)
        {
            return TestCondition(activator, activated) != Negate;
        }

        protected abstract bool TestCondition(Actor activator, Actor activated);
    }
}
