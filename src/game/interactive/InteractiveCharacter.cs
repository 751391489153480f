using game.actor;

namespace game.interactive
{
    /// <summary>
    /// An interactive object whose actor is a being (a character).
    /// </summary>
    public class InteractiveCharacter : InteractiveObject
    {
        public InteractiveCharacter(string id) : base(id)
        {
        }

        public Being Being => Actor as Being;
    }
}
