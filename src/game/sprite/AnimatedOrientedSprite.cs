using game.texture;

namespace game.sprite
{
    /// <summary>
    /// An animated sprite whose frames depend on the direction it faces; a mirrored orientation of
    /// the pack draws another orientation's frames flipped.
    /// </summary>
    public class AnimatedOrientedSprite : AnimatedSprite
    {
        private OrientationType _currentOrientation = OrientationType.DOWN;

        public AnimatedOrientedSprite(float x, float y, float z, float scale = 1f) : base(x, y, z, scale)
        {
        }

        public OrientationType CurrentOrientation => _currentOrientation;

        protected override TexturePackFrames CurrentFrames => TexturePack?.GetFrames(_currentOrientation);

        /// <summary>
        /// Faces another direction. keepFrame keeps the frame index (a walk goes on in step),
        /// otherwise the animation restarts at its first frame.
        /// </summary>
        public void SetCurrentOrientation(OrientationType orientation, bool keepFrame)
        {
            if (orientation == null)
            {
                return;
            }

            if (orientation != _currentOrientation)
            {
                _currentOrientation = orientation;
                if (!keepFrame)
                {
                    CurrentFrame = 0;
                    ResetFrameTime();
                }

                UpdateTexture();
            }
        }
    }
}
