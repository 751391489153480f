using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace game.texture
{
    /// <summary>
    /// One atlas image and the named regions cut from it. The regions are known from the
    /// descriptor before the image is loaded; Texture stays null until TextureManager loads the
    /// image. Manual atlases are not loaded by the loading screen but on first use.
    /// </summary>
    public class TextureAtlas
    {
        private readonly List<game.texture.Texture> _textures = new List<game.texture.Texture>();
        private Texture2D _texture;

        public TextureAtlas(string name, int width, int height, bool manual)
        {
            Name = name;
            Width = width;
            Height = height;
            Manual = manual;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Size of the atlas image in pixels, from the descriptor or, when the descriptor leaves it
        /// out, from the image once loaded.
        /// </summary>
        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool Manual { get; set; }

        /// <summary>
        /// The atlas image, null until loaded. An atlas of unknown size takes the image's size.
        /// </summary>
        public Texture2D Texture
        {
            get => _texture;
            set
            {
                _texture = value;
                if (value != null && (Width <= 0 || Height <= 0))
                {
                    SetSize(value.Width, value.Height);
                }
            }
        }

        public IReadOnlyList<game.texture.Texture> Textures => _textures;

        public game.texture.Texture AddTexture(string name, int x, int y, int width, int height)
        {
            var texture = new game.texture.Texture(name, this, x, y, width, height);
            _textures.Add(texture);
            return texture;
        }

        /// <summary>
        /// Adds a region built elsewhere (e.g. a font glyph); it belongs to this atlas from now on.
        /// </summary>
        public void AddTexture(game.texture.Texture texture)
        {
            texture.TextureAtlas = this;
            _textures.Add(texture);
        }

        /// <summary>
        /// Sets the atlas size and recomputes the texture coordinates of every region.
        /// </summary>
        public void SetSize(int width, int height)
        {
            Width = width;
            Height = height;
            foreach (var texture in _textures)
            {
                texture.ComputeTextureCoordinates();
            }
        }

        public override string ToString()
        {
            return string.Format("{0} [{1}x{2}, {3} textures{4}]", Name, Width, Height, _textures.Count, Manual ? ", manual" : "");
        }
    }
}
