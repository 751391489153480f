using game.actor;
using game.component;
using game.interactive;

namespace game.interaction.action
{
    /// <summary>
    /// A script action. Resolving an action does its job and then, unless the action says
    /// otherwise (waits, moves, dialogs), runs its children with the same activator.
    /// </summary>
    public abstract class InteractionAction : Interaction
    {
        protected InteractionAction(InteractionActionType actionType) : base(actionType.ToString())
        {
            ActionType = actionType;
        }

        public InteractionActionType ActionType { get; }

        public override void Resolve(Actor activator, Actor activated)
        {
            ResolveChildren(activator, activated);
        }

        /// <summary>
        /// The actor an action names: "activator" and "activated" are the actors the script runs
        /// for, "hero" is the hero, any other id is an interactive object's id; no id means the
        /// activated actor.
        /// </summary>
        public static Actor FindActor(string id, Actor activator, Actor activated)
        {
            switch (id)
            {
                case null:
                case "":
                case "activated":
                    return activated;
                case "activator":
                    return activator;
                case "hero":
                    return InteractivesComponent.Instance.GetHero(false);
            }
            InteractiveObject interactiveObject = InteractivesComponent.Instance.GetInteractiveObject(id);
            return interactiveObject?.Actor;
        }
    }
}
