using Microsoft.Xna.Framework;

namespace game.color
{
    /// <summary>
    /// Moves a colour from one value to another over a time, linearly; Update advances it and
    /// Current gives the colour reached, e.g. for fades and highlights.
    /// </summary>
    public class ColorTransition
    {
        private Microsoft.Xna.Framework.Color _from;
        private Microsoft.Xna.Framework.Color _to;
        private int _duration;
        private int _elapsed;

        public ColorTransition(Microsoft.Xna.Framework.Color color)
        {
            _from = color;
            _to = color;
            Current = color;
        }

        public Microsoft.Xna.Framework.Color Current { get; private set; }

        public bool IsDone => _elapsed >= _duration;

        /// <summary>
        /// Starts from the current colour towards the target; a duration of 0 or less jumps to it.
        /// </summary>
        public void Start(Microsoft.Xna.Framework.Color target, int durationMilliseconds)
        {
            _from = Current;
            _to = target;
            _duration = durationMilliseconds;
            _elapsed = 0;
            if (_duration <= 0)
            {
                Current = target;
            }
        }

        /// <summary>
        /// Advances the transition; returns true while the colour still changes.
        /// </summary>
        public bool Update(int elapsedMilliseconds)
        {
            if (IsDone)
            {
                return false;
            }

            _elapsed = MathHelper.Min(_elapsed + elapsedMilliseconds, _duration);
            Current = Microsoft.Xna.Framework.Color.Lerp(_from, _to, (float) _elapsed / _duration);
            return true;
        }
    }
}
