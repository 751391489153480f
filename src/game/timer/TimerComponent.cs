using System;
using System.Collections.Generic;
using game.common;
using game.logger;
using Microsoft.Xna.Framework;

namespace game.timer
{
    /// <summary>
    /// Runs timed callbacks on the game thread, with the frame time of GameTimer. Callbacks may be
    /// added from any thread and from inside a running callback; they start on the next update.
    /// </summary>
    public class TimerComponent : MonogameComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TimerComponent));

        private static readonly Lazy<TimerComponent> Lazy = new Lazy<TimerComponent>(() => new TimerComponent());

        public static TimerComponent Instance => Lazy.Value;

        private readonly List<TimedCallback> _callbacks = new List<TimedCallback>();
        private readonly List<TimedCallback> _added = new List<TimedCallback>();
        private readonly object _lock = new object();

        private TimerComponent()
        {
        }

        /// <summary>
        /// While set, only the callbacks marked important advance (the others keep their time).
        /// </summary>
        public bool OnlyImportant { get; set; }

        /// <summary>
        /// While set (the game is frozen), callbacks not allowed to run while frozen wait.
        /// </summary>
        public bool Frozen { get; set; }

        /// <summary>
        /// Runs the action once, after the delay; it runs even while the game is frozen.
        /// </summary>
        public TimedCallback AddTimedCallback(int delayMilliseconds, Action action)
        {
            return AddTimedCallback(delayMilliseconds, 1, false, true, action);
        }

        /// <summary>
        /// Runs the action count times (0 or 1: once, -1: until the returned callback is marked
        /// Done), waiting the delay before each run.
        /// </summary>
        public TimedCallback AddTimedCallback(int delayMilliseconds, int count, bool important, bool runWhileFrozen, Action action)
        {
            var callback = new TimedCallbackImpl(delayMilliseconds, count, important, action)
            {
                RunWhileFrozen = runWhileFrozen
            };
            AddUpdatableCallback(callback, runWhileFrozen);
            return callback;
        }

        public void AddUpdatableCallback(TimedCallback callback, bool runWhileFrozen)
        {
            if (callback == null)
            {
                return;
            }
            callback.RunWhileFrozen = runWhileFrozen;
            lock (_lock)
            {
                _added.Add(callback);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;

            lock (_lock)
            {
                _callbacks.AddRange(_added);
                _added.Clear();
            }

            for (int i = 0; i < _callbacks.Count; i++)
            {
                TimedCallback callback = _callbacks[i];
                if (callback.Done || (OnlyImportant && !callback.Important) || (Frozen && !callback.RunWhileFrozen))
                {
                    continue;
                }
                try
                {
                    callback.Update(elapsedMilliseconds);
                }
                catch (Exception e)
                {
                    callback.Done = true;
                    Logger.Error(e, "Error in timed callback");
                }
            }

            _callbacks.RemoveAll(callback => callback.Done);
        }

        public override void Reset()
        {
            lock (_lock)
            {
                _added.Clear();
            }
            _callbacks.Clear();
            OnlyImportant = false;
            Frozen = false;
        }
    }
}
