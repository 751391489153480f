using Microsoft.Xna.Framework;

namespace game.common {
    /// <summary>
    /// Drawable game component of the running game.
    /// </summary>
    public abstract class MonogameDrawableComponent : DrawableGameComponent, IMonogameComponent {
        protected MonogameDrawableComponent() : base(MonogameComponent.GAME) {
        }

        public virtual void Reset() {
        }

        public virtual void Resize(Rectangle bounds) {
        }
    }
}
