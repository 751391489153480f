// Stands in for ChaiFoxes.FMODAudio's Channel: one playback of a Sound. It keeps its volume,
// pause, loops, 3D placement and position in the sound, which moves on with the audio clock
// (FMODManager); it stops by itself at the end of its last loop. Nothing is heard.
using System;
using Microsoft.Xna.Framework;

namespace ChaiFoxes.FMODAudio
{
    public class Channel
    {
        private readonly uint _length;

        /// <summary>
        /// Milliseconds of the sound played so far, every loop counted.
        /// </summary>
        private double _played;

        /// <summary>
        /// Audio clock time at which _played was last brought up to date.
        /// </summary>
        private double _mark;

        /// <summary>
        /// Value of _played at which the channel ends; infinite while it loops for ever.
        /// </summary>
        private double _endAt;

        private bool _paused;
        private bool _stopped;

        internal Channel(Sound sound, bool paused)
        {
            Sound = sound;
            _length = sound.Length;
            _paused = paused;
            _mark = FMODManager.Clock;
            SetLoops(0, 0);
        }

        public Sound Sound { get; }

        /// <summary>
        /// True until the channel ends or is stopped; a paused channel is still playing.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                lock (FMODManager.Sync)
                {
                    Advance();
                    return !_stopped;
                }
            }
        }

        public bool Paused
        {
            get => _paused;
            set
            {
                lock (FMODManager.Sync)
                {
                    Advance();
                    _paused = value;
                }
            }
        }

        public float Volume { get; set; } = 1f;

        /// <summary>
        /// Loops left after the current one; -1 loops until stopped. Setting 0 on a looping channel
        /// lets it end at the end of the current loop.
        /// </summary>
        public int LoopCount
        {
            get
            {
                lock (FMODManager.Sync)
                {
                    Advance();
                    if (double.IsPositiveInfinity(_endAt))
                    {
                        return -1;
                    }
                    if (_length == 0)
                    {
                        return 0;
                    }
                    return Math.Max(0, (int)Math.Ceiling(_endAt / _length) - CurrentLoop - 1);
                }
            }
            set
            {
                lock (FMODManager.Sync)
                {
                    Advance();
                    SetLoops(value, CurrentLoop);
                }
            }
        }

        public bool Mode3D { get; set; }

        public Vector3 Position3D { get; set; }

        public float MinDistance3D { get; set; } = 1f;

        public float MaxDistance3D { get; set; } = 10000f;

        public void Stop()
        {
            lock (FMODManager.Sync)
            {
                Advance();
                _stopped = true;
            }
        }

        private int CurrentLoop => _length == 0 ? 0 : (int)Math.Min(int.MaxValue, Math.Floor(_played / _length));

        private void SetLoops(int loopCount, int currentLoop)
        {
            _endAt = loopCount < 0 ? double.PositiveInfinity : ((double)currentLoop + 1 + loopCount) * _length;
        }

        /// <summary>
        /// Brings the played time up to the audio clock; a channel past its end stops.
        /// </summary>
        private void Advance()
        {
            if (_stopped)
            {
                return;
            }
            double now = FMODManager.Clock;
            if (!_paused)
            {
                _played += now - _mark;
            }
            _mark = now;
            if (_played >= _endAt || Sound.IsDisposed)
            {
                _played = Math.Min(_played, _endAt);
                _stopped = true;
            }
        }
    }
}
