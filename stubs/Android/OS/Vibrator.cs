// Stands in for Android.OS.Vibrator (Context.VibratorService) and VibrationEffect: the device's vibration motor.
// Nothing shakes here; every effect the app asks for is kept, in order, in Requests.
using System.Collections.Generic;

namespace Android.OS {
    public class Vibrator : Java.Lang.Object {
        private readonly List<VibrationEffect> _requests = new List<VibrationEffect>();

        internal Vibrator() {
        }

        /// <summary>
        /// The effects asked for so far, oldest first.
        /// </summary>
        public IReadOnlyList<VibrationEffect> Requests {
            get {
                lock (_requests) {
                    return _requests.ToArray();
                }
            }
        }

        public void Vibrate(VibrationEffect vibe) {
            lock (_requests) {
                _requests.Add(vibe);
            }
        }
    }

    public class VibrationEffect : Java.Lang.Object {
        public const int DefaultAmplitude = -1;

        private VibrationEffect(long milliseconds, int amplitude) {
            Milliseconds = milliseconds;
            Amplitude = amplitude;
        }

        public long Milliseconds { get; }

        public int Amplitude { get; }

        /// <summary>
        /// Refuses what Android refuses: no time, or an amplitude outside 1-255 other than the default.
        /// </summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) {
            if (milliseconds <= 0) {
                throw new Java.Lang.IllegalArgumentException("Timing must be greater than zero (timing=" + milliseconds + ")");
            }
            if (amplitude != DefaultAmplitude && (amplitude < 1 || amplitude > 255)) {
                throw new Java.Lang.IllegalArgumentException("amplitude must either be DEFAULT_AMPLITUDE, or between 1 and 255 inclusive (amplitude=" + amplitude + ")");
            }
            return new VibrationEffect(milliseconds, amplitude);
        }
    }
}
