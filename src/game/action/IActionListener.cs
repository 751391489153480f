namespace game.action
{
    /// <summary>
    /// Receives the game actions dispatched by the input component.
    /// </summary>
    public interface IActionListener
    {
        void ReceiveAction(GameAction action);
    }
}
