namespace game.interaction.action.advanced
{
    /// <summary>
    /// Callback for a Java action, taking the action and an actor; the type parameters share the
    /// names of those types but are generic.
    /// </summary>
    public delegate void JavaActionExec<in JavaAction, in Actor>(JavaAction arg1, Actor arg2);

}
