/*
 * Counts Draw calls and, in Update, turns that count into frames per second each time a full
 * second of elapsed game time has built up, so Update and Draw share the frame counter.
 */
using System;
using game.common;
using game.logger;
using Microsoft.Xna.Framework;

namespace game.component
{
    /// <summary>
    /// Counts the frames drawn each second. In debug mode the count is logged every few seconds.
    /// </summary>
    public class FpsComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(FpsComponent));

        private static readonly Lazy<FpsComponent> Lazy = new Lazy<FpsComponent>(() => new FpsComponent());

        public static FpsComponent Instance => Lazy.Value;

        private const int LOG_PERIOD_SECONDS = 10;

        private int _frames;
        private double _elapsed;
        private int _seconds;

        private FpsComponent()
        {
        }

        /// <summary>
        /// Frames drawn during the last full second.
        /// </summary>
        public int Fps { get; private set; }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _elapsed += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_elapsed >= 1000)
            {
                // Subtracting keeps the leftover time: 1016 ms becomes 16 ms toward the next
                // second.
                _elapsed -= 1000;
                Fps = _frames;
                _frames = 0;
                // The && stops _seconds from counting while Debug is off, so the ten-second log
                // period only advances in debug mode.
                if (global::game.Game.Debug && ++_seconds % LOG_PERIOD_SECONDS == 0)
                {
                    Logger.Debug("FPS : {0}", Fps);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            _frames++;
        }
    }
}
