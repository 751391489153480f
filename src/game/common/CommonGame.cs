using System;
using System.Collections.Concurrent;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.common {
    /// <summary>
    /// Base of the game: keeps the game timer ticking and runs the actions queued from any thread
    /// on the game thread, during the next Update.
    /// </summary>
    public abstract class CommonGame : Microsoft.Xna.Framework.Game {
        private readonly ConcurrentQueue<Action> _queuedActions = new ConcurrentQueue<Action>();

        /// <summary>
        /// Whether time factors (slow motion) may apply; cutscenes turn it off while they play.
        /// </summary>
        public bool TimeFactorAllowed { get; set; } = true;

        protected CommonGame() {
            // Content paths are built as SettingsGlobal.ContentDirectory + "/...", so the root stays
            // empty.
            Content.RootDirectory = "";
        }

        public void QueueAction(Action action) {
            _queuedActions.Enqueue(action);
        }

        protected override void Update(GameTime gameTime) {
            GameTimer.Tick(gameTime);
            while (_queuedActions.TryDequeue(out var action)) {
                action();
            }
            base.Update(gameTime);
        }
    }
}
