using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.image
{
    /// <summary>
    /// Copies what the back buffer shows into a texture or a PNG file, e.g. to check a screen
    /// from a test. Call it on the game thread, after drawing and before the frame is presented.
    /// </summary>
    public static class ScreenCapture
    {
        public static Texture2D Capture(GraphicsDevice graphicsDevice)
        {
            int width = graphicsDevice.PresentationParameters.BackBufferWidth;
            int height = graphicsDevice.PresentationParameters.BackBufferHeight;
            var pixels = new Microsoft.Xna.Framework.Color[width * height];
            graphicsDevice.GetBackBufferData(pixels);

            var texture = new Texture2D(graphicsDevice, width, height, false, SurfaceFormat.Color);
            texture.SetData(pixels);
            return texture;
        }

        public static void SavePng(GraphicsDevice graphicsDevice, string path)
        {
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var texture = Capture(graphicsDevice))
            using (var stream = File.Create(path))
            {
                texture.SaveAsPng(stream, texture.Width, texture.Height);
            }
        }
    }
}
