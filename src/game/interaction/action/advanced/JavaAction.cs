using game.actor;
using game.level;
using game.logger;
using game.xml;

namespace game.interaction.action.advanced
{
    /// <summary>
    /// Calls the hook that the current level's custom map registered under this action's name
    /// (CustomMap.CustomActions). The hook decides whether the children run, through
    /// ResolveChildActions. Without a hook, a warning is logged and the children run.
    /// </summary>
    public class JavaAction : InteractionAction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(JavaAction));

        public JavaAction() : base(InteractionActionType.ADVANCED_JAVA_ACTION)
        {
        }

        public string ActionName { get; set; }

        public override void ImportAttributes(Xmlnode node)
        {
            ActionName = node.GetAttribute("name");
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            CustomMap customMap = LevelComponent.Instance.CurrentCustomMap;
            if (ActionName != null && customMap != null && customMap.CustomActions.TryGetValue(ActionName, out var exec))
            {
                exec(this, activator);
            }
            else
            {
                Logger.Warn("No custom action {0} in the current map", ActionName);
                ResolveChildren(activator, activated);
            }
        }

        public void ResolveChildActions(Actor actor)
        {
            ResolveChildren(actor, actor);
        }
    }
}
