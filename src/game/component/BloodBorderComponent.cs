using System;
using game.batch;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.component
{
    /// <summary>
    /// Red borders around the screen when the hero is hurt: they show at a strength and fade out,
    /// or stay at a level (low health) until changed.
    /// </summary>
    public class BloodBorderComponent : OverlayComponent
    {
        private static readonly Lazy<BloodBorderComponent> Lazy = new Lazy<BloodBorderComponent>(() => new BloodBorderComponent());

        public static BloodBorderComponent Instance => Lazy.Value;

        private const int BORDER_STEPS = 6;
        private const int BORDER_STEP_SIZE = 4;

        private readonly Quad[] _quads = new Quad[BORDER_STEPS * 4];
        private float _strength;
        private float _level;
        private int _fadeTime;

        private BloodBorderComponent() : base("BloodBorderComponent")
        {
            for (int i = 0; i < _quads.Length; i++)
            {
                _quads[i] = new Quad(0f, 0f, 0f, 1f, 1f, null, Color.Transparent);
            }
        }

        public Color BorderColor { get; set; } = new Color(160, 0, 0);

        /// <summary>
        /// Shows the borders at a strength (0 to 1) that fades back to the level in the given time.
        /// </summary>
        public void Hit(float strength, int fadeMilliseconds)
        {
            _strength = Math.Max(_strength, MathHelper.Clamp(strength, 0f, 1f));
            _fadeTime = Math.Max(1, fadeMilliseconds);
        }

        /// <summary>
        /// The strength the borders keep (0: none).
        /// </summary>
        public float Level
        {
            get => _level;
            set => _level = MathHelper.Clamp(value, 0f, 1f);
        }

        public override void Update(GameTime gameTime)
        {
            if (_strength > _level && _fadeTime > 0)
            {
                _strength = Math.Max(_level, _strength - (float)GameTimer.ElapsedMilliseconds / _fadeTime);
            }
            else
            {
                _strength = _level;
            }
            base.Update(gameTime);
        }

        protected override void FillQuads(Batches batches)
        {
            if (_strength <= 0f)
            {
                return;
            }
            // Nested frames, more opaque toward the screen edges.
            int index = 0;
            for (int step = 0; step < BORDER_STEPS; step++)
            {
                float inset = step * BORDER_STEP_SIZE;
                float alpha = _strength * (1f - (float)step / BORDER_STEPS) * 0.5f;
                Color color = new Color(BorderColor, alpha);
                float w = ScreenWidth - 2 * inset;
                float h = ScreenHeight - 2 * inset;
                if (w <= 0 || h <= 0)
                {
                    break;
                }
                SetQuad(_quads[index++], inset, inset, w, BORDER_STEP_SIZE, color, batches);
                SetQuad(_quads[index++], inset, ScreenHeight - inset - BORDER_STEP_SIZE, w, BORDER_STEP_SIZE, color, batches);
                SetQuad(_quads[index++], inset, inset + BORDER_STEP_SIZE, BORDER_STEP_SIZE, h - 2 * BORDER_STEP_SIZE, color, batches);
                SetQuad(_quads[index++], ScreenWidth - inset - BORDER_STEP_SIZE, inset + BORDER_STEP_SIZE, BORDER_STEP_SIZE, h - 2 * BORDER_STEP_SIZE, color, batches);
            }
        }

        private static void SetQuad(Quad quad, float x, float y, float width, float height, Color color, Batches batches)
        {
            quad.X = x;
            quad.Y = y;
            quad.Width = width;
            quad.Height = height;
            quad.ComputeVerticesPosition();
            quad.SetVerticesColor(color);
            batches.AddQuad(quad, false);
        }

        public override void Reset()
        {
            _strength = 0f;
            _level = 0f;
        }
    }
}
