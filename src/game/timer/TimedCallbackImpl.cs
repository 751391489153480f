using System;

namespace game.timer
{
    /// <summary>
    /// Runs an action after a delay, a given number of times (0 or 1 run it once, -1 repeats it
    /// until Done is set), waiting the delay again before each run. At most one run happens per
    /// update.
    /// </summary>
    public class TimedCallbackImpl : TimedCallback
    {
        private readonly int _delay;
        private readonly int _count;
        private readonly Action _action;
        private int _elapsed;
        private int _runs;

        public TimedCallbackImpl(int delay, int count, bool important, Action action)
        {
            _delay = Math.Max(0, delay);
            _count = count;
            _action = action;
            Important = important;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (Done)
            {
                return;
            }

            _elapsed += elapsedMilliseconds;
            if (_elapsed >= _delay)
            {
                _elapsed -= _delay;
                _runs++;
                // Done is set before the action runs, so an action that throws is not retried.
                if (_count >= 0 && _runs >= Math.Max(1, _count))
                {
                    Done = true;
                }
                _action?.Invoke();
            }
        }
    }
}
