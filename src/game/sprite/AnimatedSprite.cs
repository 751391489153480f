using System;
using game.texture;

namespace game.sprite
{
    /// <summary>
    /// A sprite that plays the frames of a texture pack, each for its own duration. A pack that
    /// does not loop stops on its last frame and calls AnimationFinished.
    /// </summary>
    public class AnimatedSprite : Sprite
    {
        private int _frameTimeLeft;

        public AnimatedSprite(float x, float y, float z, float scale = 1f) : base(x, y, z, null, scale)
        {
        }

        public AnimatedSprite(float x, float y, float z, TexturePack texturePack, float scale = 1f) : base(x, y, z, null, scale)
        {
            SetTexturePack(texturePack);
        }

        public TexturePack TexturePack { get; private set; }

        /// <summary>
        /// Whether the frames advance in Update.
        /// </summary>
        public bool Animate { get; set; } = true;

        /// <summary>
        /// Whether the animation starts over after its last frame; taken from the pack, may be
        /// changed afterwards.
        /// </summary>
        public bool Loop { get; set; } = true;

        public int CurrentFrame { get; set; }

        public int FrameCount => CurrentFrames?.Count ?? 0;

        public Action<AnimatedSprite> AnimationFinished { get; set; }

        /// <summary>
        /// The frames played: the pack's default frames here, the current orientation's in
        /// oriented sprites.
        /// </summary>
        protected virtual TexturePackFrames CurrentFrames => TexturePack?.Frames;

        /// <summary>
        /// Plays another pack from its first frame; the same pack again changes nothing.
        /// </summary>
        public virtual void SetTexturePack(TexturePack texturePack)
        {
            if (texturePack == TexturePack)
            {
                return;
            }

            TexturePack = texturePack;
            Loop = texturePack?.Loop ?? true;
            CurrentFrame = 0;
            ResetFrameTime();
            UpdateTexture();
        }

        /// <summary>
        /// Shows the current frame (kept within the frame count).
        /// </summary>
        public void UpdateTexture()
        {
            var frames = CurrentFrames;
            if (frames == null || frames.Count == 0)
            {
                return;
            }

            if (CurrentFrame >= frames.Count || CurrentFrame < 0)
            {
                CurrentFrame = 0;
            }

            ReverseX = frames.ReverseX;
            SetTexture(frames.GetTexture(CurrentFrame));
        }

        protected void ResetFrameTime()
        {
            _frameTimeLeft = CurrentFrames?.GetTime(CurrentFrame) ?? TexturePack.DefaultFrameTime;
        }

        public override void Update(int elapsedMilliseconds)
        {
            var frames = CurrentFrames;
            if (Animate && frames != null && frames.Count > 1)
            {
                _frameTimeLeft -= elapsedMilliseconds;
                bool frameChanged = false;
                while (_frameTimeLeft <= 0)
                {
                    if (CurrentFrame + 1 < frames.Count)
                    {
                        CurrentFrame++;
                    }
                    else if (Loop)
                    {
                        CurrentFrame = 0;
                    }
                    else
                    {
                        Animate = false;
                        AnimationFinished?.Invoke(this);
                        break;
                    }

                    frameChanged = true;
                    _frameTimeLeft += Math.Max(1, frames.GetTime(CurrentFrame));
                }

                if (frameChanged)
                {
                    UpdateTexture();
                }
            }

            base.Update(elapsedMilliseconds);
        }
    }
}
