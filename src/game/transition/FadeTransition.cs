using System;

namespace game.transition
{
    /// <summary>
    /// A linear fade over a duration: Alpha goes from 0 to 1 when fading in, from 1 to 0 when
    /// fading out. A fade may start part-way (from the alpha of an interrupted fade), and then
    /// takes only the matching part of its duration.
    /// </summary>
    public class FadeTransition
    {
        private readonly int _duration;
        private readonly bool _fadeIn;
        private int _elapsed;

        public FadeTransition(int durationMilliseconds, bool fadeIn) : this(durationMilliseconds, fadeIn, fadeIn ? 0f : 1f)
        {
        }

        /// <summary>
        /// Starts at the given alpha, e.g. a fade-out started at 0.5 while a fade-in was half done
        /// takes half the duration.
        /// </summary>
        public FadeTransition(int durationMilliseconds, bool fadeIn, float startAlpha)
        {
            _duration = Math.Max(0, durationMilliseconds);
            _fadeIn = fadeIn;
            startAlpha = Math.Clamp(startAlpha, 0f, 1f);
            float progress = fadeIn ? startAlpha : 1f - startAlpha;
            _elapsed = (int) (progress * _duration);
        }

        public bool FadeIn => _fadeIn;

        public int Duration => _duration;

        public bool Done => _elapsed >= _duration;

        /// <summary>
        /// Share of the fade done, 0 to 1; a zero duration is done at once.
        /// </summary>
        public float Progress => _duration == 0 ? 1f : Math.Clamp((float) _elapsed / _duration, 0f, 1f);

        public float Alpha => _fadeIn ? Progress : 1f - Progress;

        public void Update(int elapsedMilliseconds)
        {
            if (elapsedMilliseconds > 0 && !Done)
            {
                _elapsed = Math.Min(_duration, _elapsed + elapsedMilliseconds);
            }
        }

        /// <summary>
        /// Ends the fade at once, at its final alpha.
        /// </summary>
        public void Finish()
        {
            _elapsed = _duration;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}/{2} ms", _fadeIn ? "fade-in" : "fade-out", _elapsed, _duration);
        }
    }
}
