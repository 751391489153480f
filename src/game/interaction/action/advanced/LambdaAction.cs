using System;
using game.actor;

namespace game.interaction.action.advanced
{
    /// <summary>
    /// Runs C# code inside a script: the action gets the activator, then the children run.
    /// </summary>
    public class LambdaAction : InteractionAction
    {
        private readonly Action<Actor> _action;

        public LambdaAction(Action<Actor> action) : base(InteractionActionType.ADVANCED_LAMBDA_ACTION)
        {
            _action = action;
        }

        public override void Resolve(Actor activator, Actor activated)
        {
            _action?.Invoke(activator);
            ResolveChildren(activator, activated);
        }
    }
}
