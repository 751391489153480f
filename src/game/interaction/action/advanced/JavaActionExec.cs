namespace game.interaction.action.advanced
{
    /// <summary>
    /// Callback for a Java action, taking the action and an actor (CustomMap uses it with JavaAction
    /// and Actor).
    /// </summary>
    public delegate void JavaActionExec<in TAction, in TActor>(TAction action, TActor actor);

}
