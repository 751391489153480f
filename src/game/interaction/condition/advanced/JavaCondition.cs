using game.actor;
using game.level;
using game.logger;
using game.xml;

namespace game.interaction.condition.advanced
{
    /// <summary>
    /// Asks the test that the current level's custom map registered under this condition's name
    /// (CustomMap.CustomConditions). Without one, a warning is logged and the condition fails.
    /// </summary>
    public class JavaCondition : InteractionCondition
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(JavaCondition));

        public JavaCondition() : base(ConditionType.ADVANCED_JAVA_CONDITION)
        {
        }

        public string ConditionName { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            base.ImportAttributes(node);
            ConditionName = node.GetAttribute("name");
        }

        protected override bool TestCondition(Actor activator, Actor activated)
        {
            CustomMap customMap = LevelComponent.Instance.CurrentCustomMap;
            if (ConditionName != null && customMap != null && customMap.CustomConditions.TryGetValue(ConditionName, out var test))
            {
                return test(this, activator);
            }
            Logger.Warn("No custom condition {0} in the current map", ConditionName);
            return false;
        }
    }
}
