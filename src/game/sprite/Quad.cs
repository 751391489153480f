using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.texture;
using Texture = game.texture.Texture;

namespace game.sprite
{
    /// <summary>
    /// A textured rectangle made of four vertices, in a y-up space: (X, Y) is the bottom-left
    /// corner and the quad spans Width to the right and Height upwards. Vertex positions are the
    /// values times Scale, grown by ExtraSize on every side. Vertex1 is bottom-left, Vertex2
    /// bottom-right, Vertex3 top-left and Vertex4 top-right.
    /// </summary>
    public class Quad
    {
        protected VertexPositionColorTexture _vertex1;
        protected VertexPositionColorTexture _vertex2;
        protected VertexPositionColorTexture _vertex3;
        protected VertexPositionColorTexture _vertex4;

        private Color _verticesColor = Color.White;

        /// <summary>
        /// A quad the size of the texture (or empty when there is none), in white.
        /// </summary>
        public Quad(float x, float y, float z, Texture texture)
        {
            InitQuad(x, y, z, texture?.Width ?? 0, texture?.Height ?? 0, texture, Color.White);
        }

        public Quad(float x, float y, float z, float width, float height, Texture texture, Color color)
        {
            InitQuad(x, y, z, width, height, texture, color);
        }

        /// <summary>
        /// Re-initialises the quad at a position with the size of the texture; the current Scale
        /// is kept.
        /// </summary>
        public virtual void Init(float x, float y, float z, Texture texture, Color color)
        {
            InitQuad(x, y, z, texture?.Width ?? 0, texture?.Height ?? 0, texture, color);
        }

        public virtual void Init(float x, float y, float z, float width, float height, Texture texture, Color color)
        {
            InitQuad(x, y, z, width, height, texture, color);
        }

        private void InitQuad(float x, float y, float z, float width, float height, Texture texture, Color color)
        {
            X = x;
            Y = y;
            Z = z;
            Width = width;
            Height = height;
            Texture = texture;
            ComputeVerticesPosition();
            ComputeTextureCoordinates();
            SetVerticesColor(color);
        }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        /// <summary>
        /// Factor applied to position and size when the vertices are computed.
        /// </summary>
        public float Scale { get; set; } = 1f;

        /// <summary>
        /// Grows the drawn rectangle on every side, in scaled units, e.g. to hide seams between
        /// neighbouring tiles.
        /// </summary>
        public float ExtraSize { get; set; }

        /// <summary>
        /// The atlas region drawn; null for a colour-only quad or one whose batch supplies the
        /// texture.
        /// </summary>
        public Texture Texture { get; set; }

        /// <summary>
        /// Draw the texture mirrored horizontally or vertically; applied by
        /// ComputeTextureCoordinates.
        /// </summary>
        public bool ReverseX { get; set; }

        public bool ReverseY { get; set; }

        public Color VerticesColor => _verticesColor;

        public VertexPositionColorTexture Vertex1
        {
            get => _vertex1;
            set => _vertex1 = value;
        }

        public VertexPositionColorTexture Vertex2
        {
            get => _vertex2;
            set => _vertex2 = value;
        }

        public VertexPositionColorTexture Vertex3
        {
            get => _vertex3;
            set => _vertex3 = value;
        }

        public VertexPositionColorTexture Vertex4
        {
            get => _vertex4;
            set => _vertex4 = value;
        }

        public Vector2 Vertex1TextureCoordinates
        {
            get => _vertex1.TextureCoordinate;
            set => _vertex1.TextureCoordinate = value;
        }

        public Vector2 Vertex2TextureCoordinates
        {
            get => _vertex2.TextureCoordinate;
            set => _vertex2.TextureCoordinate = value;
        }

        public Vector2 Vertex3TextureCoordinates
        {
            get => _vertex3.TextureCoordinate;
            set => _vertex3.TextureCoordinate = value;
        }

        public Vector2 Vertex4TextureCoordinates
        {
            get => _vertex4.TextureCoordinate;
            set => _vertex4.TextureCoordinate = value;
        }

        public virtual void ComputeVerticesPosition()
        {
            float left = X * Scale - ExtraSize;
            float right = (X + Width) * Scale + ExtraSize;
            float bottom = Y * Scale - ExtraSize;
            float top = (Y + Height) * Scale + ExtraSize;

            _vertex1.Position = new Vector3(left, bottom, Z);
            _vertex2.Position = new Vector3(right, bottom, Z);
            _vertex3.Position = new Vector3(left, top, Z);
            _vertex4.Position = new Vector3(right, top, Z);
        }

        /// <summary>
        /// Maps the vertices to the texture's region of its atlas, or to the whole image when the
        /// quad has no texture. Image rows go downwards, so the bottom vertices take the larger V.
        /// </summary>
        public virtual void ComputeTextureCoordinates()
        {
            float u0 = 0f, v0 = 0f, u1 = 1f, v1 = 1f;
            if (Texture != null)
            {
                u0 = Texture.U0;
                v0 = Texture.V0;
                u1 = Texture.U1;
                v1 = Texture.V1;
            }

            if (ReverseX)
            {
                (u0, u1) = (u1, u0);
            }

            if (ReverseY)
            {
                (v0, v1) = (v1, v0);
            }

            _vertex1.TextureCoordinate = new Vector2(u0, v1);
            _vertex2.TextureCoordinate = new Vector2(u1, v1);
            _vertex3.TextureCoordinate = new Vector2(u0, v0);
            _vertex4.TextureCoordinate = new Vector2(u1, v0);
        }

        public void SetVerticesColor(Color color)
        {
            _verticesColor = color;
            _vertex1.Color = color;
            _vertex2.Color = color;
            _vertex3.Color = color;
            _vertex4.Color = color;
        }

        public override string ToString()
        {
            return string.Format("{0} [{1}, {2}, {3}, {4}x{5}]", GetType().Name, X, Y, Z, Width, Height);
        }
    }
}
