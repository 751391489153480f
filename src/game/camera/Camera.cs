using System;
using game.common;
using game.manager;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.camera
{
    /// <summary>
    /// The view on the level: (X, Y) is the bottom-left corner of the view in world pixels (y
    /// up), Width x Height the virtual screen (the window divided by the display scale). It
    /// follows its tracked sprite, kept within the boundaries (by default the map), unless frozen.
    /// Creating a camera makes it the one Get returns.
    /// </summary>
    public class Camera : MonogameComponent
    {
        private static Camera _instance;

        /// <summary>
        /// Share of the distance to the target covered per 1/60 s when following.
        /// </summary>
        public const float FOLLOW_FACTOR = 0.15f;

        public Camera()
        {
            _instance = this;
        }

        public static Camera Get()
        {
            return _instance;
        }

        public float X { get; set; }

        public float Y { get; set; }

        public int Width { get; private set; } = 1;

        public int Height { get; private set; } = 1;

        public Sprite TrackedSprite { get; set; }

        /// <summary>
        /// A frozen camera stays where it is.
        /// </summary>
        public bool Frozen { get; set; }

        /// <summary>
        /// When set, the view is kept inside these world pixels (a side smaller than the view is
        /// centred).
        /// </summary>
        public bool HasBoundaries { get; set; }
        public int BoundariesLeft { get; set; }
        public int BoundariesRight { get; set; }
        public int BoundariesBottom { get; set; }
        public int BoundariesTop { get; set; }

        public void SetBoundaries(int left, int bottom, int right, int top)
        {
            BoundariesLeft = left;
            BoundariesBottom = bottom;
            BoundariesRight = right;
            BoundariesTop = top;
            HasBoundaries = true;
        }

        public override void Resize(Rectangle bounds)
        {
            base.Resize(bounds);
            if (DisplayManager.Instance == null)
            {
                return;
            }
            int scale = Math.Max(1, DisplayManager.Instance.Scale);
            Width = Math.Max(1, DisplayManager.Instance.WindowFrame.Width / scale);
            Height = Math.Max(1, DisplayManager.Instance.WindowFrame.Height / scale);
            Clamp();
        }

        /// <summary>
        /// Puts the tracked sprite at the centre of the view at once.
        /// </summary>
        public void CenterOnSprite()
        {
            if (TrackedSprite == null)
            {
                return;
            }
            X = TrackedSprite.RectDraw.CenterX - Width / 2f;
            Y = TrackedSprite.RectDraw.CenterY - Height / 2f;
            Clamp();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            if (TrackedSprite != null && !Frozen)
            {
                float targetX = TrackedSprite.RectDraw.CenterX - Width / 2f;
                float targetY = TrackedSprite.RectDraw.CenterY - Height / 2f;
                float factor = Math.Min(1f, FOLLOW_FACTOR * elapsedMilliseconds / (1000f / 60f));
                X += (targetX - X) * factor;
                Y += (targetY - Y) * factor;
                if (Math.Abs(targetX - X) < 0.5f) X = targetX;
                if (Math.Abs(targetY - Y) < 0.5f) Y = targetY;
                Clamp();
            }
        }

        private void Clamp()
        {
            if (!HasBoundaries)
            {
                return;
            }
            X = ClampAxis(X, Width, BoundariesLeft, BoundariesRight);
            Y = ClampAxis(Y, Height, BoundariesBottom, BoundariesTop);
        }

        private static float ClampAxis(float value, int size, int min, int max)
        {
            if (max - min <= size)
            {
                return min + (max - min - size) / 2f;
            }
            return MathHelper.Clamp(value, min, max - size);
        }

        /// <summary>
        /// The view's left and bottom as drawn this frame (whole pixels).
        /// </summary>
        public int ViewLeft => (int)Math.Round(X);
        public int ViewBottom => (int)Math.Round(Y);

        public Matrix ViewMatrix => Matrix.CreateTranslation(-ViewLeft, -ViewBottom, 0f);

        public Matrix ProjectionMatrix => Matrix.CreateOrthographicOffCenter(0, Width, 0, Height, -100000f, 100000f);

        /// <summary>
        /// Whether a rectangle (world pixels) is in the view, widened by the margin.
        /// </summary>
        public bool IsVisible(SpriteRect rect, int margin)
        {
            return rect.Right >= ViewLeft - margin && rect.Left <= ViewLeft + Width + margin &&
                   rect.Top >= ViewBottom - margin && rect.Bottom <= ViewBottom + Height + margin;
        }

        public override void Reset()
        {
            TrackedSprite = null;
            Frozen = false;
            HasBoundaries = false;
            X = Y = 0f;
        }
    }
}
