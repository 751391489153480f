using game.batch;
using game.common;
using game.effect;
using game.manager;
using game.sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.component
{
    /// <summary>
    /// Base of the components that draw plain coloured quads over the whole screen (fades, tints,
    /// borders), in virtual screen units: the window size divided by the display scale, origin at
    /// the bottom-left, y up. Subclasses add their quads in FillQuads, called each update.
    /// </summary>
    public abstract class OverlayComponent : MonogameDrawableComponent
    {
        private readonly string _name;
        private BaseEffect _effect;
        private Batches _batches;
        private Matrix _projectionMatrix = Matrix.Identity;

        protected OverlayComponent(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Virtual screen size.
        /// </summary>
        protected int ScreenWidth { get; private set; } = 1;
        protected int ScreenHeight { get; private set; } = 1;

        public override void Initialize()
        {
            base.Initialize();
            _effect = EffectManager.Instance.GetStandardEffect();
            _batches = new Batches(_name, 16, 512, false, false, false);
            _batches.SetNoTexture();
            Resize(Game.Window.ClientBounds);
        }

        public override void Resize(Rectangle bounds)
        {
            base.Resize(bounds);
            if (DisplayManager.Instance == null)
            {
                return;
            }
            int scale = System.Math.Max(1, DisplayManager.Instance.Scale);
            ScreenWidth = System.Math.Max(1, DisplayManager.Instance.WindowFrame.Width / scale);
            ScreenHeight = System.Math.Max(1, DisplayManager.Instance.WindowFrame.Height / scale);
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0, ScreenWidth, 0, ScreenHeight, -1000f, 1000f);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (_batches == null)
            {
                return;
            }
            _batches.Clear();
            FillQuads(_batches);
            _batches.Finish();
        }

        protected abstract void FillQuads(Batches batches);

        /// <summary>
        /// A colour-only quad over a rectangle of the screen.
        /// </summary>
        protected static Quad ColorQuad(float x, float y, float width, float height, Color color)
        {
            return new Quad(x, y, 0f, width, height, null, color);
        }

        public override void Draw(GameTime gameTime)
        {
            if (_batches == null || !_batches.HasData())
            {
                return;
            }
            _effect.WorldMatrix = Matrix.Identity;
            _effect.ProjectionMatrix = _projectionMatrix;
            _effect.ViewMatrix = Matrix.Identity;
            _effect.CameraPosition = Vector2.Zero;
            _effect.ViewportWidth = ScreenWidth;
            _effect.ViewportHeight = ScreenHeight;

            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            _batches.Draw(GraphicsDevice, _effect);
        }
    }
}
