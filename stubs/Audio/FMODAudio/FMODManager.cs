// Stands in for ChaiFoxes.FMODAudio's FMODManager, the entry point of the audio engine wrapper the
// game uses. There is no sound device here: the engine keeps its sounds and channels, and their
// positions move on with the audio clock, but nothing is heard.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ChaiFoxes.FMODAudio
{
    /// <summary>
    /// Starts, pumps, suspends and closes the audio engine. Channels advance on the engine's audio
    /// clock, which runs with real time and stands still while the engine is suspended.
    /// </summary>
    public static class FMODManager
    {
        internal static readonly object Sync = new object();

        private static readonly Stopwatch Stopwatch = Stopwatch.StartNew();
        private static readonly List<Channel> Channels = new List<Channel>();
        private static readonly List<Sound> Sounds = new List<Sound>();

        private static double _clockBase;
        private static double _clockMark;
        private static bool _suspended;

        public static bool Initialized { get; private set; }

        /// <summary>
        /// Folder that relative sound paths are read from.
        /// </summary>
        public static string RootDirectory { get; private set; } = "";

        /// <summary>
        /// Most channels playing at once; a channel asked for beyond it steals the oldest one.
        /// </summary>
        public static int MaxChannels { get; private set; } = 256;

        /// <summary>
        /// Audio clock in milliseconds: real time, less the time spent suspended.
        /// </summary>
        internal static double Clock => _suspended ? _clockBase : _clockBase + (Stopwatch.Elapsed.TotalMilliseconds - _clockMark);

        /// <summary>
        /// Starts the engine (its core part: banks and events are not stood in for here).
        /// </summary>
        public static void Init(string rootDirectory, int maxChannels = 256)
        {
            lock (Sync)
            {
                if (Initialized)
                {
                    return;
                }
                if (maxChannels <= 0)
                {
                    throw new AudioEngineException(FMOD.RESULT.ERR_INVALID_PARAM, "maxChannels must be positive");
                }
                RootDirectory = rootDirectory ?? "";
                MaxChannels = maxChannels;
                _clockBase = 0;
                _clockMark = Stopwatch.Elapsed.TotalMilliseconds;
                _suspended = false;
                Initialized = true;
            }
        }

        /// <summary>
        /// Pumps the engine once a frame: channels that reached their end since the last call are
        /// released.
        /// </summary>
        public static void Update()
        {
            lock (Sync)
            {
                if (!Initialized)
                {
                    return;
                }
                for (int i = Channels.Count - 1; i >= 0; i--)
                {
                    Channel channel = Channels[i];
                    if (!channel.IsPlaying)
                    {
                        Channels.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Pauses the whole mixer (the application goes to the background): the audio clock stops.
        /// </summary>
        public static void Suspend()
        {
            lock (Sync)
            {
                if (!_suspended)
                {
                    _clockBase = Clock;
                    _suspended = true;
                }
            }
        }

        public static void Resume()
        {
            lock (Sync)
            {
                if (_suspended)
                {
                    _clockMark = Stopwatch.Elapsed.TotalMilliseconds;
                    _suspended = false;
                }
            }
        }

        /// <summary>
        /// Stops every channel and releases every sound. Closing twice does nothing more.
        /// </summary>
        public static void Close()
        {
            List<Sound> sounds;
            lock (Sync)
            {
                if (!Initialized)
                {
                    return;
                }
                sounds = new List<Sound>(Sounds);
            }
            foreach (Sound sound in sounds)
            {
                sound.Dispose();
            }
            lock (Sync)
            {
                foreach (Channel channel in Channels)
                {
                    channel.Stop();
                }
                Channels.Clear();
                Sounds.Clear();
                _suspended = false;
                Initialized = false;
            }
        }

        internal static void CheckInitialized()
        {
            if (!Initialized)
            {
                throw new AudioEngineException(FMOD.RESULT.ERR_UNINITIALIZED, "The audio engine is not initialized");
            }
        }

        internal static string ResolvePath(string path)
        {
            if (Path.IsPathRooted(path))
            {
                return path;
            }
            string rooted = Path.Combine(RootDirectory, path);
            if (File.Exists(rooted))
            {
                return rooted;
            }
            return File.Exists(path) ? path : rooted;
        }

        internal static void AddSound(Sound sound)
        {
            lock (Sync)
            {
                Sounds.Add(sound);
            }
        }

        internal static void RemoveSound(Sound sound)
        {
            lock (Sync)
            {
                Sounds.Remove(sound);
            }
        }

        internal static void AddChannel(Channel channel)
        {
            lock (Sync)
            {
                int playing = 0;
                Channel oldest = null;
                foreach (Channel c in Channels)
                {
                    if (c.IsPlaying)
                    {
                        playing++;
                        oldest ??= c;
                    }
                }
                if (playing >= MaxChannels && oldest != null)
                {
                    oldest.Stop();
                }
                Channels.Add(channel);
            }
        }
    }
}
