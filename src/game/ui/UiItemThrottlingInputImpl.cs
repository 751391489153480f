/*
 * Derives from UiItemImpl and passes every constructor argument through unchanged, adding a
 * private long timestamp and a constant of 50 milliseconds.
 */
using game.texture;

namespace game.ui
{
    public class UiItemThrottlingInputImpl(
        string id,
        int x, int y, int z, int width, int height,
        TextureAtlas textureAtlas)
        : UiItemImpl(id, x, y, z, width, height, textureAtlas)
    {
        
        private long _lastActionTime = 0;
        private const int TimeInput = 50; // ms
    }
}
