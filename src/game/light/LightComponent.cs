/*
 * Singleton drawable component that lights the scene in two passes, which must run in order each
 * frame. DrawLightMap runs before the scene: it renders the lit lights additively into an
 * off-screen target cleared to the global colour, then marks the target ready. Draw runs after the
 * scene: it stretches that target over the screen with a multiplying blend and clears the flag, so
 * each map is used at most once. Both passes do nothing while the global light is off, and Update
 * advances every light with the game timer's elapsed time.
 */
using System;
using System.Collections.Generic;
using game.batch;
using game.camera;
using game.common;
using game.component;
using game.effect;
using game.logger;
using game.sprite;
using game.texture;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.light
{
    /// <summary>
    /// The lighting of the level. When the global light is on, the scene is darkened to
    /// GlobalLightColor (white: unchanged) and each lit light adds its glow around it: the lights
    /// are drawn into a light map cleared with the global colour (before the scene), which then
    /// multiplies the screen. The lights' effects (blinking) run each update.
    /// </summary>
    public class LightComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LightComponent));

        private static readonly Lazy<LightComponent> Lazy = new Lazy<LightComponent>(() => new LightComponent());

        public static LightComponent Instance => Lazy.Value;

        /// <summary>
        /// Multiplies the scene colour by the light-map texel and keeps the scene's alpha. For
        /// example, a scene value of 200 under a light-map value of 128 becomes about 100.
        /// </summary>
        private static readonly BlendState Multiply = new BlendState
        {
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.DestinationColor,
            ColorDestinationBlend = Blend.Zero,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One
        };

        private readonly List<Light> _lights = new List<Light>();
        /// <summary>
        /// Quads reused across frames; the pool grows to the largest number of lit lights seen and
        /// never shrinks.
        /// </summary>
        private readonly List<Quad> _quads = new List<Quad>();
        private readonly Quad _screenQuad = new Quad(0f, 0f, 0f, 1f, 1f, null, Color.White);
        private BaseEffect _effect;
        private Batches _lightBatches;
        private Batches _screenBatches;
        private RenderTarget2D _lightMap;
        /// <summary>
        /// Set only when DrawLightMap finished drawing the map, and cleared by both passes. A frame
        /// whose light pass was skipped therefore draws no stale map.
        /// </summary>
        private bool _lightMapReady;

        private LightComponent()
        {
        }

        public Color GlobalLightColor { get; set; } = Color.White;

        public bool GlobalLightOn { get; set; }

        public List<Light> Lights => _lights;

        public override void Initialize()
        {
            base.Initialize();
            _effect = EffectManager.Instance.GetStandardEffect();
            _lightBatches = new Batches("LightComponent_lights", 32, 512, false, false, false);
            _screenBatches = new Batches("LightComponent_screen", 1, 4, false, false, false);
            // The lambda reads the field each time it is called, so after a resize it yields the
            // new render target.
            _screenBatches.GetTextureFunc = quad => _lightMap;
        }

        public void AddLight(Light light)
        {
            // Null and duplicates are ignored, so adding the same light twice does not double its
            // glow.
            if (light != null && !_lights.Contains(light))
            {
                _lights.Add(light);
            }
        }

        public void RemoveLight(Light light)
        {
            _lights.Remove(light);
        }

        /// <summary>
        /// Drops the level's lights and sets the global light.
        /// </summary>
        public void SetLevelLights(IEnumerable<Light> lights, bool globalLightOn, Color globalLightColor)
        {
            // Every earlier light, including those added through AddLight, is dropped before the
            // new set is added.
            _lights.Clear();
            _lights.AddRange(lights);
            GlobalLightOn = globalLightOn;
            GlobalLightColor = globalLightColor;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;
            for (int i = 0; i < _lights.Count; i++)
            {
                _lights[i].Update(elapsedMilliseconds);
            }
        }

        /// <summary>
        /// Draws the lights into the light map. It runs before the scene is drawn (TileLayerComponent
        /// calls it), since going back from a render target to the screen clears the screen.
        /// </summary>
        public void DrawLightMap(Camera camera)
        {
            _lightMapReady = false;
            if (!GlobalLightOn || camera == null || _effect == null || !TileLayerComponent.Instance.HasLevel)
            {
                return;
            }

            // The target follows the camera size; when the size changes, the old one is disposed
            // before the new one is created.
            if (_lightMap == null || _lightMap.Width != camera.Width || _lightMap.Height != camera.Height)
            {
                _lightMap?.Dispose();
                _lightMap = new RenderTarget2D(GraphicsDevice, camera.Width, camera.Height);
            }

            _lightBatches.Clear();
            int used = 0;
            foreach (Light light in _lights)
            {
                if (!light.IsLit)
                {
                    continue;
                }
                // A quad is created only when the pool runs out: 3 lit lights with 2 pooled quads
                // add one.
                if (used == _quads.Count)
                {
                    _quads.Add(new Quad(0f, 0f, 0f, 1f, 1f, null, Color.White));
                }
                Quad quad = _quads[used++];
                game.texture.Texture texture = TextureManager.Instance.GetTexture(light.Texture);
                // Each light covers a square twice its Radius wide, centred on it: X 100, Y 50 and
                // Radius 20 give a 40 by 40 quad starting at (80, 30).
                quad.Init(light.X - light.Radius, light.Y - light.Radius, 0f, light.Radius * 2, light.Radius * 2, texture, light.Color);
                _lightBatches.AddQuad(quad, false);
            }
            _lightBatches.Finish();

            GraphicsDevice.SetRenderTarget(_lightMap);
            // The clear colour is what the scene keeps where no light falls; white leaves those
            // parts unchanged after the multiply.
            GraphicsDevice.Clear(GlobalLightColor);
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            if (_lightBatches.HasData())
            {
                _effect.WorldMatrix = Matrix.Identity;
                _effect.ViewMatrix = camera.ViewMatrix;
                _effect.ProjectionMatrix = camera.ProjectionMatrix;
                _effect.CameraPosition = new Vector2(camera.ViewLeft, camera.ViewBottom);
                _effect.ViewportWidth = camera.Width;
                _effect.ViewportHeight = camera.Height;
                GraphicsDevice.BlendState = BlendState.Additive;
                GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
                _lightBatches.Draw(GraphicsDevice, _effect);
            }
            GraphicsDevice.SetRenderTarget(null);
            _lightMapReady = true;
        }

        /// <summary>
        /// Multiplies the screen (the scene just drawn) by the light map.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Camera camera = Camera.Get();
            if (!_lightMapReady || !GlobalLightOn || camera == null)
            {
                return;
            }
            _lightMapReady = false;
            // Screen coordinates with an identity view and a projection of the camera size make
            // the quad cover the viewport wherever the camera is.
            _screenQuad.Init(0f, 0f, 0f, camera.Width, camera.Height, null, Color.White);
            _screenBatches.Clear();
            _screenBatches.AddQuad(_screenQuad, false);
            _screenBatches.Finish();
            _effect.WorldMatrix = Matrix.Identity;
            _effect.ViewMatrix = Matrix.Identity;
            _effect.ProjectionMatrix = Matrix.CreateOrthographicOffCenter(0, camera.Width, 0, camera.Height, -1000f, 1000f);
            _effect.CameraPosition = Vector2.Zero;
            GraphicsDevice.BlendState = Multiply;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            _screenBatches.Draw(GraphicsDevice, _effect);
        }

        /// <summary>
        /// Leaves no lights, the global light off and a white colour; the render target is kept.
        /// </summary>
        public override void Reset()
        {
            _lights.Clear();
            GlobalLightOn = false;
            GlobalLightColor = Color.White;
        }
    }
}
