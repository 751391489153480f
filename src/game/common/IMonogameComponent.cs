using Microsoft.Xna.Framework;

namespace game.common {
    /// <summary>
    /// A game component told about window size changes.
    /// </summary>
    public interface IMonogameComponent {
        void Resize(Rectangle bounds);

        void Reset();
    }
}
