using Microsoft.Xna.Framework;

namespace game.common {
    /// <summary>
    /// Game component of the running game. It may be built before the game exists (the sound
    /// component is), in which case its Game stays null.
    /// </summary>
    public abstract class MonogameComponent : GameComponent, IMonogameComponent {
        public static CommonGame GAME;

        protected MonogameComponent() : base(GAME) {
        }

        public virtual void Reset() {
        }

        public virtual void Resize(Rectangle bounds) {
        }
    }
}
