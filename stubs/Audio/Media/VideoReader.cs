// Stands in for MonoGame's content reader of Video (Microsoft.Xna.Framework.Content.VideoReader),
// which MonoGame.Framework.DesktopGL 3.8.1 does not have. It reads MonoGame's video XNB payload:
//
//   ReadObject<string> file name of the video, relative to the XNB's folder (e.g. "cutscene_01.mp4")
//   ReadObject<int>    duration in milliseconds
//   ReadObject<int>    width    ReadObject<int> height
//   ReadObject<float>  frames per second
//   ReadObject<int>    soundtrack type (0 music, 1 dialog, 2 music and dialog)
//
// Each value is an object of the XNB (7-bit reader index first), so the XNB lists the readers
// "Microsoft.Xna.Framework.Content.VideoReader", "...StringReader", "...Int32Reader" and
// "...SingleReader". The bare reader name is registered with ContentTypeReaderManager when this
// assembly is loaded; "Microsoft.Xna.Framework.Content.VideoReader, Stubs" is found without it.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class VideoReader : ContentTypeReader<Video>
    {
        public const string ReaderName = "Microsoft.Xna.Framework.Content.VideoReader";

        // Runs once, when this assembly is first used (the game's Content.Load<Video> uses it).
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            ContentTypeReaderManager.AddTypeCreator(ReaderName, () => new VideoReader());
        }

        protected override Video Read(ContentReader input, Video existingInstance)
        {
            string path = input.ReadObject<string>();
            int durationMilliseconds = input.ReadObject<int>();
            int width = input.ReadObject<int>();
            int height = input.ReadObject<int>();
            input.ReadObject<float>(); // frames per second
            int soundtrackType = input.ReadObject<int>();

            if (!string.IsNullOrEmpty(path) && !Path.IsPathRooted(path))
            {
                string assetFolder = Path.GetDirectoryName(Path.Combine(input.ContentManager.RootDirectory, input.AssetName));
                path = Path.Combine(assetFolder ?? "", path).Replace('\\', '/');
            }

            var graphicsDeviceService = input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
            return new Video(graphicsDeviceService?.GraphicsDevice, path, durationMilliseconds)
            {
                Width = width,
                Height = height,
                VideoSoundtrackType = (VideoSoundtrackType)soundtrackType
            };
        }
    }
}
