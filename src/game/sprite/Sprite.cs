using game.texture;

namespace game.sprite
{
    /// <summary>
    /// A quad placed in whole units that shows one texture region, drawn SpriteScale times the
    /// region's size. Update recomputes the vertices and RectDraw after X, Y or the texture have
    /// changed.
    /// </summary>
    public class Sprite : Quad
    {
        private bool _changed = true;

        public Sprite(float x, float y, float z, Texture texture, float scale = 1f) : base(x, y, z, texture)
        {
            SpriteScale = scale;
            RectDraw = new SpriteRect();
            // Not through the virtual members: a subclass is not constructed yet.
            ApplyTexture(texture);
            Refresh();
        }

        public string Id { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Factor between the texture region's size and the drawn size.
        /// </summary>
        public float SpriteScale { get; private set; }

        public SpriteRect RectDraw { get; private set; }

        public new int X
        {
            get => (int) base.X;
            set
            {
                base.X = value;
                _changed = true;
            }
        }

        public new int Y
        {
            get => (int) base.Y;
            set
            {
                base.Y = value;
                _changed = true;
            }
        }

        public new int Width
        {
            get => (int) base.Width;
            set
            {
                base.Width = value;
                _changed = true;
            }
        }

        public new int Height
        {
            get => (int) base.Height;
            set
            {
                base.Height = value;
                _changed = true;
            }
        }

        /// <summary>
        /// Shows another region: the size follows it and the texture coordinates are recomputed.
        /// A null texture keeps the current size.
        /// </summary>
        public virtual void SetTexture(Texture texture)
        {
            ApplyTexture(texture);
        }

        private void ApplyTexture(Texture texture)
        {
            Texture = texture;
            if (texture != null)
            {
                base.Width = texture.Width * SpriteScale;
                base.Height = texture.Height * SpriteScale;
            }

            ComputeTextureCoordinates();
            _changed = true;
        }

        public virtual void Update(int elapsedMilliseconds)
        {
            if (_changed)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            ComputeVerticesPosition();
            UpdateRectDraw();
            _changed = false;
        }

        protected void UpdateRectDraw()
        {
            RectDraw.Set((int) (base.X * Scale), (int) (base.Y * Scale),
                (int) ((base.X + base.Width) * Scale), (int) ((base.Y + base.Height) * Scale));
        }

        /// <summary>
        /// Marks the sprite for a vertex and RectDraw update on the next Update.
        /// </summary>
        protected void SetChanged()
        {
            _changed = true;
        }
    }
}
