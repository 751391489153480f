// Stands in for ChaiFoxes.FMODAudio's Sound: a loaded sound that channels play. It knows its format
// and length from the file's headers; nothing is heard.
using System;
using System.Collections.Generic;

namespace ChaiFoxes.FMODAudio
{
    public class Sound : IDisposable
    {
        private readonly List<Channel> _channels = new List<Channel>();

        internal Sound(string name, AudioFileInfo info, bool streamed)
        {
            Name = name;
            Format = info.Format;
            ChannelCount = info.Channels;
            SampleRate = info.SampleRate;
            Length = info.LengthMilliseconds;
            Streamed = streamed;
            FMODManager.AddSound(this);
        }

        public string Name { get; }

        /// <summary>
        /// "vorbis", "opus" or "wav".
        /// </summary>
        public string Format { get; }

        public int ChannelCount { get; }

        public int SampleRate { get; }

        /// <summary>
        /// Length in milliseconds.
        /// </summary>
        public uint Length { get; }

        public bool Streamed { get; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Starts a new channel of this sound, at the start of the sound.
        /// </summary>
        public Channel Play(bool paused = false)
        {
            lock (FMODManager.Sync)
            {
                if (IsDisposed)
                {
                    throw new AudioEngineException(FMOD.RESULT.ERR_INVALID_HANDLE, "Sound " + Name + " is released");
                }
                FMODManager.CheckInitialized();
                if (Streamed)
                {
                    foreach (Channel playing in _channels)
                    {
                        playing.Stop();
                    }
                }
                _channels.RemoveAll(c => !c.IsPlaying);
                var channel = new Channel(this, paused);
                _channels.Add(channel);
                FMODManager.AddChannel(channel);
                return channel;
            }
        }

        /// <summary>
        /// Releases the sound; its channels stop.
        /// </summary>
        public void Dispose()
        {
            lock (FMODManager.Sync)
            {
                if (IsDisposed)
                {
                    return;
                }
                IsDisposed = true;
                foreach (Channel channel in _channels)
                {
                    channel.Stop();
                }
                _channels.Clear();
            }
            FMODManager.RemoveSound(this);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2} ms)", Name, Format, Length);
        }
    }
}
