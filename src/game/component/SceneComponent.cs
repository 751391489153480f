/*
 * Composites the level image onto the screen once per frame. TileLayerComponent.Draw calls
 * BeginScene, which points the device at a render target sized to the camera, draws the level,
 * then calls EndScene, which sets the flag Draw waits for. Draw then puts that target on screen as
 * one opaque quad, or, while a glitch runs, as three additive quads tinted red, green and blue at
 * separate offsets. Update advances the glitch by frames, not by time.
 */
using System;
using game.batch;
using game.camera;
using game.common;
using game.effect;
using game.logger;
using game.sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.component
{
    /// <summary>
    /// The scene: the level is drawn (by TileLayerComponent) into an image the size of the
    /// virtual screen, cleared with BackgroundColor; this component then puts that image on the
    /// screen, scaled up, with the screen effects (glitch chromatic: the colour channels drift
    /// apart). The screen is cleared to black first, with or without a level.
    /// </summary>
    public class SceneComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SceneComponent));

        private static readonly Lazy<SceneComponent> Lazy = new Lazy<SceneComponent>(() => new SceneComponent());

        public static SceneComponent Instance => Lazy.Value;

        /// <summary>
        /// Red, green and blue tints: added together at zero offset, they rebuild the original
        /// image.
        /// </summary>
        private static readonly Color[] Channels = { new Color(255, 0, 0, 255), new Color(0, 255, 0, 255), new Color(0, 0, 255, 255) };

        private readonly Random _random = new Random();
        private readonly Quad[] _quads = new Quad[3];
        private RenderTarget2D _target;
        private BaseEffect _effect;
        private Batches _batches;
        /// <summary>
        /// Set by EndScene and cleared by Draw, so each rendered scene is shown once and a frame
        /// with no new scene stays black.
        /// </summary>
        private bool _sceneDrawn;

        private int _glitchSteps;
        private int _glitchOffset;
        private int _glitchStepFrames;
        private int _glitchFrame;
        /// <summary>
        /// An x and a y offset per channel: channel i uses [i * 2] and [i * 2 + 1].
        /// </summary>
        private readonly int[] _channelOffsets = new int[6];

        private SceneComponent()
        {
            for (int i = 0; i < _quads.Length; i++)
            {
                _quads[i] = new Quad(0f, 0f, 0f, 1f, 1f, null, Color.White);
            }
        }

        public Color BackgroundColor { get; set; } = Color.Black;

        public bool IsGlitching => _glitchSteps > 0;

        public override void Initialize()
        {
            base.Initialize();
            _effect = EffectManager.Instance.GetStandardEffect();
            _batches = new Batches("SceneComponent", 4, 16, false, false, false);
            // The lambda reads _target each time it is called, so a target replaced by BeginScene
            // is picked up.
            _batches.GetTextureFunc = quad => _target;
        }

        /// <summary>
        /// Colour channels drift apart: steps changes of steps frames each, by up to maxOffset
        /// pixels.
        /// </summary>
        public void GlitchChromatic(int steps, int maxOffset, int stepFrames)
        {
            // Negative values are clamped. Steps of 0 ends a running glitch at once, and
            // stepFrames is at least 1 so the frame counter in Update can reach it.
            _glitchSteps = Math.Max(0, steps);
            _glitchOffset = Math.Max(0, maxOffset);
            _glitchStepFrames = Math.Max(1, stepFrames);
            _glitchFrame = 0;
            NextGlitchStep();
        }

        private void NextGlitchStep()
        {
            for (int i = 0; i < _channelOffsets.Length; i++)
            {
                // Random.Next excludes its upper bound, hence the + 1: a maxOffset of 2 gives
                // offsets from -2 to 2.
                _channelOffsets[i] = _random.Next(-_glitchOffset, _glitchOffset + 1);
            }
        }

        /// <summary>
        /// Starts drawing the level into the scene image.
        /// </summary>
        public void BeginScene(GraphicsDevice graphicsDevice)
        {
            Camera camera = Camera.Get();
            // Without a camera the target falls back to 1 x 1.
            int width = camera?.Width ?? 1;
            int height = camera?.Height ?? 1;
            if (_target == null || _target.Width != width || _target.Height != height)
            {
                // The old target is disposed before a target of the new size replaces it.
                _target?.Dispose();
                _target = new RenderTarget2D(graphicsDevice, width, height);
            }
            graphicsDevice.SetRenderTarget(_target);
            graphicsDevice.Clear(BackgroundColor);
        }

        public void EndScene(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.SetRenderTarget(null);
            _sceneDrawn = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // With steps 3 and stepFrames 2, new offsets are drawn after the 2nd and 4th updates;
            // the 6th update takes steps to 0, so the glitch ends after six updates.
            if (_glitchSteps > 0 && ++_glitchFrame >= _glitchStepFrames)
            {
                _glitchFrame = 0;
                _glitchSteps--;
                NextGlitchStep();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (!_sceneDrawn || _target == null || _batches == null)
            {
                return;
            }
            // Cleared here so the next Draw shows nothing until another scene is drawn.
            _sceneDrawn = false;

            int width = _target.Width;
            int height = _target.Height;
            _batches.Clear();
            if (IsGlitching)
            {
                for (int i = 0; i < 3; i++)
                {
                    SetQuad(_quads[i], _channelOffsets[i * 2], _channelOffsets[i * 2 + 1], width, height, Channels[i]);
                    _batches.AddQuad(_quads[i], false);
                }
            }
            else
            {
                SetQuad(_quads[0], 0, 0, width, height, Color.White);
                _batches.AddQuad(_quads[0], false);
            }
            _batches.Finish();

            _effect.WorldMatrix = Matrix.Identity;
            _effect.ViewMatrix = Matrix.Identity;
            // The target is mapped 1:1 over the viewport, so a quad offset of n moves a channel by
            // n scene pixels.
            _effect.ProjectionMatrix = Matrix.CreateOrthographicOffCenter(0, width, 0, height, -1000f, 1000f);
            _effect.CameraPosition = Vector2.Zero;
            _effect.ViewportWidth = width;
            _effect.ViewportHeight = height;

            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            // Additive blending lets the three tinted copies add up to full colour; otherwise the
            // image simply replaces the cleared black.
            GraphicsDevice.BlendState = IsGlitching ? BlendState.Additive : BlendState.Opaque;
            // Point sampling keeps pixels sharp when the image is scaled to the screen.
            GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
            _batches.Draw(GraphicsDevice, _effect);
        }

        private static void SetQuad(Quad quad, int x, int y, int width, int height, Color color)
        {
            quad.X = x;
            quad.Y = y;
            quad.Width = width;
            quad.Height = height;
            quad.ComputeVerticesPosition();
            quad.ComputeTextureCoordinates();
            quad.SetVerticesColor(color);
        }

        public override void Reset()
        {
            _glitchSteps = 0;
            BackgroundColor = Color.Black;
        }
    }
}
