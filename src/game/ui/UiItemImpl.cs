/*
 * Concrete UiItem that only supplies the texture atlas given to its constructor, passing every
 * other argument to the base unchanged.
 */
using game.texture;

namespace game.ui
{
    public class UiItemImpl(
        string id,
        int x, int y, int z, int width, int height,
        TextureAtlas textureAtlas)
        : UiItem(id, x, y, z, width, height, logPool: false)
    {
        private TextureAtlas _textureAtlas = textureAtlas;
        public override TextureAtlas TextureAtlas => _textureAtlas;
    }
}
