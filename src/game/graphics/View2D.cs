using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.graphics
{
    /// <summary>
    /// The 2D set-up shared by the game's drawing components: a camera on the z axis looking down
    /// -z, an orthographic projection with y pointing up (0 at the bottom of the screen), and the
    /// device states for pixel-art quads.
    /// </summary>
    public static class View2D
    {
        public static readonly Matrix ViewMatrix = Matrix.CreateLookAt(Vector3.UnitZ, -Vector3.UnitZ, Vector3.UnitY);

        public const float NearPlane = 0f;
        public const float FarPlane = 100000f;

        /// <summary>
        /// Maps (0, 0) to the bottom-left and (width, height) to the top-right of the viewport.
        /// </summary>
        public static Matrix CreateProjection(float width, float height)
        {
            return Matrix.CreateOrthographicOffCenter(0, width, 0, height, NearPlane, FarPlane);
        }

        /// <summary>
        /// No depth test, the given blending (alpha blending by default) and nearest-pixel sampling.
        /// </summary>
        public static void ApplyStates(GraphicsDevice graphicsDevice, BlendState blendState = null)
        {
            graphicsDevice.DepthStencilState = DepthStencilState.None;
            graphicsDevice.BlendState = blendState ?? BlendState.AlphaBlend;
            graphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
        }
    }
}
