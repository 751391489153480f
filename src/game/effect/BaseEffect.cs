using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
    /// <summary>
    /// Wraps an effect and feeds the parameters the game's shaders share: World, View and
    /// Projection (Matrix), ViewportWidth and ViewportHeight (float), CameraPosition (Vector2) and
    /// Texture (the texture of the quads being drawn). A parameter the effect lacks is skipped. A
    /// BasicEffect (vertex colour, optional texture) is driven through its own properties.
    /// </summary>
    public class BaseEffect
    {
        private readonly EffectParameter _world;
        private readonly EffectParameter _view;
        private readonly EffectParameter _projection;
        private readonly EffectParameter _viewportWidth;
        private readonly EffectParameter _viewportHeight;
        private readonly EffectParameter _cameraPosition;
        private readonly EffectParameter _texture;
        private readonly BasicEffect _basicEffect;

        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private float _viewportWidthValue;
        private float _viewportHeightValue;
        private Vector2 _cameraPositionValue;
        private Texture2D _textureValue;

        public BaseEffect(string name, Effect effect)
        {
            Name = name;
            Effect = effect;
            _basicEffect = effect as BasicEffect;
            if (_basicEffect != null)
            {
                _basicEffect.VertexColorEnabled = true;
                _basicEffect.LightingEnabled = false;
                _basicEffect.TextureEnabled = false;
                return;
            }

            _world = effect.Parameters["World"];
            _view = effect.Parameters["View"];
            _projection = effect.Parameters["Projection"];
            _viewportWidth = effect.Parameters["ViewportWidth"];
            _viewportHeight = effect.Parameters["ViewportHeight"];
            _cameraPosition = effect.Parameters["CameraPosition"];
            _texture = effect.Parameters["Texture"];
        }

        public string Name { get; private set; }

        public Effect Effect { get; private set; }

        /// <summary>
        /// Any other parameter of the effect, or null when it has none with this name.
        /// </summary>
        public EffectParameter GetParameter(string name)
        {
            return Effect.Parameters[name];
        }

        public Matrix WorldMatrix
        {
            get => _worldMatrix;
            set
            {
                _worldMatrix = value;
                if (_basicEffect != null) _basicEffect.World = value;
                else _world?.SetValue(value);
            }
        }

        public Matrix ViewMatrix
        {
            get => _viewMatrix;
            set
            {
                _viewMatrix = value;
                if (_basicEffect != null) _basicEffect.View = value;
                else _view?.SetValue(value);
            }
        }

        public Matrix ProjectionMatrix
        {
            get => _projectionMatrix;
            set
            {
                _projectionMatrix = value;
                if (_basicEffect != null) _basicEffect.Projection = value;
                else _projection?.SetValue(value);
            }
        }

        public float ViewportWidth
        {
            get => _viewportWidthValue;
            set
            {
                _viewportWidthValue = value;
                _viewportWidth?.SetValue(value);
            }
        }

        public float ViewportHeight
        {
            get => _viewportHeightValue;
            set
            {
                _viewportHeightValue = value;
                _viewportHeight?.SetValue(value);
            }
        }

        public Vector2 CameraPosition
        {
            get => _cameraPositionValue;
            set
            {
                _cameraPositionValue = value;
                _cameraPosition?.SetValue(value);
            }
        }

        /// <summary>
        /// The texture sampled by the next passes; null draws vertex colours only (a shader that
        /// samples a texture gets a white texel).
        /// </summary>
        public Texture2D Texture
        {
            get => _textureValue;
            set
            {
                _textureValue = value;
                if (_basicEffect != null)
                {
                    _basicEffect.Texture = value;
                    _basicEffect.TextureEnabled = value != null;
                }
                else if (_texture != null)
                {
                    // A shader that samples a texture draws colour-only quads through a white
                    // texel, since an unbound sampler reads black.
                    _texture.SetValue(value ?? GetWhiteTexture(Effect.GraphicsDevice));
                }
            }
        }

        public EffectTechnique CurrentTechnique => Effect.CurrentTechnique;

        private static Texture2D _whiteTexture;

        private static Texture2D GetWhiteTexture(GraphicsDevice graphicsDevice)
        {
            if (_whiteTexture == null || _whiteTexture.IsDisposed || _whiteTexture.GraphicsDevice != graphicsDevice)
            {
                _whiteTexture = new Texture2D(graphicsDevice, 1, 1);
                _whiteTexture.SetData(new[] { Color.White });
            }

            return _whiteTexture;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
