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
    /// clock, which runs with real time (see <see cref="TimeSource"/>) and stands still while the
    /// engine is suspended. <see cref="Update"/> raises the end events of the channels that finished
    /// since the previous call, on the caller's thread, as the engine's update does.
    /// </summary>
    public static class FMODManager
    {
        internal static readonly object Sync = new object();

        private static readonly Stopwatch Stopwatch = Stopwatch.StartNew();
        private static readonly List<Channel> Channels = new List<Channel>();
        private static readonly List<Sound> Sounds = new List<Sound>();

        private static Func<double> _timeSource = () => Stopwatch.Elapsed.TotalMilliseconds;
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

        public static bool Suspended => _suspended;

        /// <summary>
        /// Milliseconds of real time the audio clock follows; tests may put a clock of their own here.
        /// </summary>
        public static Func<double> TimeSource
        {
            get => _timeSource;
            set
            {
                lock (Sync)
                {
                    double now = Clock;
                    _timeSource = value ?? (() => Stopwatch.Elapsed.TotalMilliseconds);
                    _clockBase = now;
                    _clockMark = _timeSource();
                }
            }
        }

        /// <summary>
        /// Audio clock in milliseconds: real time, less the time spent suspended.
        /// </summary>
        internal static double Clock => _suspended ? _clockBase : _clockBase + (_timeSource() - _clockMark);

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
                _clockMark = _timeSource();
                _suspended = false;
                Initialized = true;
            }
        }

        /// <summary>
        /// Pumps the engine once a frame: channels that reached their end since the last call are
        /// released and their end events raised.
        /// </summary>
        public static void Update()
        {
            List<Channel> ended = null;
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
                        if (channel.EndedNaturally)
                        {
                            (ended ??= new List<Channel>()).Insert(0, channel);
                        }
                    }
                }
            }
            if (ended != null)
            {
                foreach (Channel channel in ended)
                {
                    channel.RaiseEnd();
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
                    _clockMark = _timeSource();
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

        /// <summary>
        /// Channels currently held by the engine (playing or paused).
        /// </summary>
        public static int ChannelsPlaying
        {
            get
            {
                lock (Sync)
                {
                    int count = 0;
                    foreach (Channel channel in Channels)
                    {
                        if (channel.IsPlaying)
                        {
                            count++;
                        }
                    }
                    return count;
                }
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
