using System.Collections.Generic;
using game.sprite;

namespace game.texture
{
    /// <summary>
    /// An animation: frames (texture regions) with their durations, one list per orientation for
    /// oriented sprites, or a single list used for every orientation.
    /// </summary>
    public class TexturePack
    {
        public const int DefaultFrameTime = 100;

        private readonly Dictionary<OrientationType, TexturePackFrames> _orientedFrames = new Dictionary<OrientationType, TexturePackFrames>();

        public TexturePack(string id)
        {
            Id = id;
            Frames = new TexturePackFrames();
        }

        public string Id { get; private set; }

        /// <summary>
        /// Whether the animation starts over after its last frame.
        /// </summary>
        public bool Loop { get; set; } = true;

        /// <summary>
        /// The frames used for orientations that have none of their own.
        /// </summary>
        public TexturePackFrames Frames { get; private set; }

        public bool IsOriented => _orientedFrames.Count > 0;

        public void SetFrames(OrientationType orientation, TexturePackFrames frames)
        {
            _orientedFrames[orientation] = frames;
        }

        /// <summary>
        /// The frames for this orientation, or the default frames when it has none.
        /// </summary>
        public TexturePackFrames GetFrames(OrientationType orientation)
        {
            if (orientation != null && _orientedFrames.TryGetValue(orientation, out var frames))
            {
                return frames;
            }

            return Frames;
        }

        public override string ToString()
        {
            return string.Format("{0} [{1} orientations, {2} frames]", Id, _orientedFrames.Count, Frames.Count);
        }
    }

    /// <summary>
    /// The frames of one orientation of a texture pack. ReverseX draws them mirrored, so a left
    /// walk can reuse the right walk's frames.
    /// </summary>
    public class TexturePackFrames
    {
        private readonly List<Texture> _textures = new List<Texture>();
        private readonly List<int> _times = new List<int>();

        public bool ReverseX { get; set; }

        public int Count => _textures.Count;

        public void Add(Texture texture, int time)
        {
            _textures.Add(texture);
            _times.Add(time);
        }

        public Texture GetTexture(int frame)
        {
            return frame >= 0 && frame < _textures.Count ? _textures[frame] : null;
        }

        public int GetTime(int frame)
        {
            return frame >= 0 && frame < _times.Count ? _times[frame] : TexturePack.DefaultFrameTime;
        }

        public TexturePackFrames Mirror()
        {
            var frames = new TexturePackFrames { ReverseX = !ReverseX };
            for (int i = 0; i < _textures.Count; i++)
            {
                frames.Add(_textures[i], _times[i]);
            }

            return frames;
        }
    }
}
