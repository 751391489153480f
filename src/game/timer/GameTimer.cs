using Microsoft.Xna.Framework;

namespace game.timer {
    /// <summary>
    /// Frame time of the game, advanced by the game at the start of each update.
    /// </summary>
    public static class GameTimer {
        private static long _totalMilliseconds;

        /// <summary>
        /// Milliseconds elapsed during the current frame.
        /// </summary>
        public static int ElapsedMilliseconds { get; private set; }

        /// <summary>
        /// Milliseconds since the game started; read from loader threads too.
        /// </summary>
        public static ulong TotalMilliseconds => (ulong) System.Threading.Interlocked.Read(ref _totalMilliseconds);

        public static void Tick(GameTime gameTime) {
            ElapsedMilliseconds = (int) gameTime.ElapsedGameTime.TotalMilliseconds;
            System.Threading.Interlocked.Add(ref _totalMilliseconds, ElapsedMilliseconds);
        }
    }
}
