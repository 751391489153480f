using System;
using game.batch;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.component
{
    /// <summary>
    /// Tints the whole screen with a colour (a flash, a coloured mood), fading from the current
    /// tint to a target one over a given time.
    /// </summary>
    public class BlendComponent : OverlayComponent
    {
        private static readonly Lazy<BlendComponent> Lazy = new Lazy<BlendComponent>(() => new BlendComponent());

        public static BlendComponent Instance => Lazy.Value;

        private readonly Quad _quad = new Quad(0f, 0f, 0f, 1f, 1f, null, Color.Transparent);
        private Color _color = Color.Transparent;
        private Color _startColor = Color.Transparent;
        private Color _targetColor = Color.Transparent;
        private int _duration;
        private int _elapsed;

        private BlendComponent() : base("BlendComponent")
        {
        }

        public Color Color => _color;

        /// <summary>
        /// Fades the tint to the colour (its alpha is the strength) in the given time.
        /// </summary>
        public void BlendTo(Color color, int milliseconds)
        {
            _startColor = _color;
            _targetColor = color;
            _duration = Math.Max(0, milliseconds);
            _elapsed = 0;
            if (_duration == 0)
            {
                _color = color;
            }
        }

        /// <summary>
        /// A tint that shows at once and fades away in the given time.
        /// </summary>
        public void Flash(Color color, int milliseconds)
        {
            _color = color;
            BlendTo(new Color(color, 0), milliseconds);
        }

        public override void Update(GameTime gameTime)
        {
            if (_color != _targetColor && _duration > 0)
            {
                _elapsed += GameTimer.ElapsedMilliseconds;
                float progress = Math.Min(1f, (float)_elapsed / _duration);
                _color = Color.Lerp(_startColor, _targetColor, progress);
                if (progress >= 1f)
                {
                    _color = _targetColor;
                }
            }
            base.Update(gameTime);
        }

        protected override void FillQuads(Batches batches)
        {
            if (_color.A == 0)
            {
                return;
            }
            _quad.Width = ScreenWidth;
            _quad.Height = ScreenHeight;
            _quad.ComputeVerticesPosition();
            _quad.SetVerticesColor(_color);
            batches.AddQuad(_quad, false);
        }

        public override void Reset()
        {
            _color = _startColor = _targetColor = Color.Transparent;
            _duration = 0;
        }
    }
}
