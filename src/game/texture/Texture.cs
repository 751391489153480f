namespace game.texture
{
    /// <summary>
    /// A named region of a texture atlas, in atlas pixels measured from the top-left corner of the
    /// atlas image. U0/V0 is the top-left and U1/V1 the bottom-right texture coordinate of the
    /// region.
    /// </summary>
    public class Texture
    {
        private float _u0;
        private float _v0;
        private float _u1;
        private float _v1;
        private bool _coordinatesSet;

        public Texture()
        {
        }

        public Texture(string name, TextureAtlas textureAtlas, int x, int y, int width, int height)
        {
            Name = name;
            TextureAtlas = textureAtlas;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            ComputeTextureCoordinates();
        }

        public string Name { get; set; }

        public TextureAtlas TextureAtlas { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Texture coordinates, computed from the region on first read once the atlas size is
        /// known, unless they were set.
        /// </summary>
        public float U0
        {
            get
            {
                EnsureTextureCoordinates();
                return _u0;
            }
            set
            {
                _u0 = value;
                _coordinatesSet = true;
            }
        }

        public float V0
        {
            get
            {
                EnsureTextureCoordinates();
                return _v0;
            }
            set
            {
                _v0 = value;
                _coordinatesSet = true;
            }
        }

        public float U1
        {
            get
            {
                EnsureTextureCoordinates();
                return _u1;
            }
            set
            {
                _u1 = value;
                _coordinatesSet = true;
            }
        }

        public float V1
        {
            get
            {
                EnsureTextureCoordinates();
                return _v1;
            }
            set
            {
                _v1 = value;
                _coordinatesSet = true;
            }
        }

        /// <summary>
        /// Computes the texture coordinates from the region and the atlas size. An atlas whose size
        /// is not known yet (0) leaves them for later: they are computed on first read once the
        /// size is known.
        /// </summary>
        public void ComputeTextureCoordinates()
        {
            if (TextureAtlas == null || TextureAtlas.Width <= 0 || TextureAtlas.Height <= 0)
            {
                return;
            }

            _u0 = (float) X / TextureAtlas.Width;
            _v0 = (float) Y / TextureAtlas.Height;
            _u1 = (float) (X + Width) / TextureAtlas.Width;
            _v1 = (float) (Y + Height) / TextureAtlas.Height;
            _coordinatesSet = true;
        }

        private void EnsureTextureCoordinates()
        {
            if (!_coordinatesSet)
            {
                ComputeTextureCoordinates();
            }
        }

        public override string ToString()
        {
            return string.Format("{0} [{1}, {2}, {3}x{4}]", Name, X, Y, Width, Height);
        }
    }
}
