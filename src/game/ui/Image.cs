using System;
using game.sprite;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// A single textured quad. Its size comes from the texture (times an optional zoom) unless
    /// Width and Height are set, which stretch the texture. A null texture draws nothing.
    /// </summary>
    public class Image : UiItem
    {
        private readonly Quad _quad;
        private readonly float _zoom;
        private Texture _texture;
        private bool _reversed;

        public Image(string id, Texture texture, int x = 0, int y = 0, int z = 0)
            : this(id, texture, x, y, z, 1f)
        {
        }

        public Image(string id, Texture texture, int x, int y, int z, float zoom)
            : this(id, texture, x, y, z, ZoomedSize(texture?.Width ?? 0, zoom), ZoomedSize(texture?.Height ?? 0, zoom), zoom)
        {
        }

        /// <summary>
        /// Stretches the texture over the given size.
        /// </summary>
        public Image(string id, Texture texture, int x, int y, int z, int width, int height)
            : this(id, texture, x, y, z, width, height, 1f)
        {
        }

        private Image(string id, Texture texture, int x, int y, int z, int width, int height, float zoom)
            : base(id, x, y, z, width, height, 1, false)
        {
            _texture = texture;
            _zoom = zoom;
            _quad = new Quad(0, 0, 0, null);
            // A new item starts with no pending change, so the first Update would build nothing.
            GeometryChanged = true;
        }

        private static int ZoomedSize(int size, float zoom)
        {
            return (int) Math.Round(size * zoom);
        }

        /// <summary>
        /// Changing the texture resizes the image to the new texture (times the zoom), so callers
        /// can read Width and Height right after.
        /// </summary>
        public Texture Texture
        {
            get => _texture;
            set
            {
                _texture = value;
                base.Width = ZoomedSize(_texture?.Width ?? 0, _zoom);
                base.Height = ZoomedSize(_texture?.Height ?? 0, _zoom);
                GeometryChanged = true;
            }
        }

        /// <summary>
        /// Mirrors the texture horizontally.
        /// </summary>
        public bool Reversed
        {
            get => _reversed;
            set
            {
                if (_reversed == value)
                {
                    return;
                }

                _reversed = value;
                GeometryChanged = true;
            }
        }

        public override TextureAtlas TextureAtlas => _texture?.TextureAtlas;

        public override void UpdateGeometry(int elapsedMilliseconds)
        {
            LayoutQuad();
            base.UpdateGeometry(elapsedMilliseconds);
        }

        public void UpdateGeometry()
        {
            UpdateGeometry(0);
        }

        public void Update()
        {
            Update(0);
        }

        /// <summary>
        /// The quad sits at the item's own position, in the parent's coordinates, like the glyphs
        /// of a text; moving the item moves the quad.
        /// </summary>
        public override void UpdatePosition(int elapsedMilliseconds)
        {
            LayoutQuad();
            base.UpdatePosition(elapsedMilliseconds);
        }

        private void LayoutQuad()
        {
            Quads.Clear();
            if (_texture == null || Width <= 0 || Height <= 0)
            {
                return;
            }

            _quad.Init(X, Y, 0, Width, Height, _texture, Color);
            _quad.Scale = Scale;
            _quad.ComputeVerticesPosition();
            if (_reversed)
            {
                // Vertices 1-2 and 3-4 are the bottom and top edges, left then right, so swapping
                // each pair's texture coordinates mirrors the picture.
                var bottomLeft = _quad.Vertex1TextureCoordinates;
                _quad.Vertex1TextureCoordinates = _quad.Vertex2TextureCoordinates;
                _quad.Vertex2TextureCoordinates = bottomLeft;
                var topLeft = _quad.Vertex3TextureCoordinates;
                _quad.Vertex3TextureCoordinates = _quad.Vertex4TextureCoordinates;
                _quad.Vertex4TextureCoordinates = topLeft;
            }

            Quads.Add(_quad);
        }
    }
}
