using game.actor;
using game.logger;

namespace game.interaction.action
{
    /// <summary>
    /// An action whose type has no implementation: it logs and runs its children, so the rest of
    /// the script goes on.
    /// </summary>
    public class UnsupportedAction : Interaction
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(UnsupportedAction));

        public UnsupportedAction(string typeName) : base(typeName)
        {
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            Logger.Debug("Skipping unsupported action {0}", TypeName);
            ResolveChildren(activator, activated);
        }
    }
}
