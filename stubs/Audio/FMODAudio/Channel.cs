// Stands in for ChaiFoxes.FMODAudio's Channel: one playback of a Sound. It keeps its volume, pitch,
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
        private bool _ended;
        private float _pitch;

        internal Channel(Sound sound, bool paused)
        {
            Sound = sound;
            _length = sound.Length;
            _paused = paused;
            _pitch = sound.Pitch;
            _mark = FMODManager.Clock;
            Volume = sound.Volume;
            Mode3D = sound.Is3D;
            MinDistance3D = sound.MinDistance3D;
            MaxDistance3D = sound.MaxDistance3D;
            ConeSettings3D = ConeSettings3D.Default;
            SetLoops(sound.LoopCount, 0);
        }

        /// <summary>
        /// Raised by FMODManager.Update once the channel has played to its end (not when stopped).
        /// </summary>
        public event Action<Channel> OnEnd;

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

        public float Volume { get; set; }

        public bool Mute { get; set; }

        /// <summary>
        /// Playback speed: 2 plays twice as fast, so the channel ends in half the time.
        /// </summary>
        public float Pitch
        {
            get => _pitch;
            set
            {
                lock (FMODManager.Sync)
                {
                    Advance();
                    _pitch = Math.Max(0f, value);
                }
            }
        }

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

        public bool Looping
        {
            get => LoopCount != 0;
            set => LoopCount = value ? -1 : 0;
        }

        /// <summary>
        /// Position in the sound, in milliseconds.
        /// </summary>
        public uint TrackPosition
        {
            get
            {
                lock (FMODManager.Sync)
                {
                    Advance();
                    if (_length == 0)
                    {
                        return 0;
                    }
                    if (_stopped && _ended)
                    {
                        return _length;
                    }
                    return (uint)(_played % _length);
                }
            }
            set
            {
                lock (FMODManager.Sync)
                {
                    Advance();
                    if (!_stopped)
                    {
                        _played = (double)CurrentLoop * _length + Math.Min(value, _length);
                    }
                }
            }
        }

        public bool Mode3D { get; set; }

        public Vector3 Position3D { get; set; }

        public Vector3 Velocity3D { get; set; }

        public float MinDistance3D { get; set; }

        public float MaxDistance3D { get; set; }

        public ConeSettings3D ConeSettings3D { get; set; }

        /// <summary>
        /// Volume the listener would hear: Volume, silenced by Mute and, for a 3D channel, faded with
        /// the distance to Listener3D - full up to MinDistance3D, nothing from MaxDistance3D.
        /// </summary>
        public float Audibility
        {
            get
            {
                if (Mute || !IsPlaying)
                {
                    return 0f;
                }
                if (!Mode3D)
                {
                    return Volume;
                }
                float distance = Vector3.Distance(Position3D, Listener3D.Position);
                if (distance <= MinDistance3D)
                {
                    return Volume;
                }
                if (distance >= MaxDistance3D || MaxDistance3D <= MinDistance3D)
                {
                    return 0f;
                }
                return Volume * (1f - (distance - MinDistance3D) / (MaxDistance3D - MinDistance3D));
            }
        }

        public void Stop()
        {
            lock (FMODManager.Sync)
            {
                Advance();
                _stopped = true;
            }
        }

        internal bool EndedNaturally => _ended;

        internal void RaiseEnd()
        {
            OnEnd?.Invoke(this);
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
                _played += (now - _mark) * _pitch;
            }
            _mark = now;
            if (_played >= _endAt || Sound.IsDisposed)
            {
                _played = Math.Min(_played, _endAt);
                _stopped = true;
                _ended = !Sound.IsDisposed;
            }
        }
    }
}
