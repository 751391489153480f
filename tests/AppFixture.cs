using System;
using System.IO;
using System.Threading;
using game;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The app's process for the tests: the host starts the game activity once, as a user's launch does, with a few
    /// launch switches, on its own main thread. Tests act on the running game through its action queue.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public static readonly string[] LaunchArguments =
        {
            "-n", "bento.BentoGameActivity", "-a", "com.bento.app", "-e", "log", "1", "-e", "x", "3", "-e", "y", "4"
        };

        public readonly string FilesFolder;

        public Game Game;

        public int LoadingDoneCount;

        public int ExitCode = -1;

        private readonly Thread _mainThread;

        private readonly ManualResetEventSlim _loaded = new ManualResetEventSlim();

        public AppFixture()
        {
            var dataHome = Path.Combine(Path.GetTempPath(), "bento-tests-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            FilesFolder = Path.Combine(dataHome, "com.bento.app", "files");
            Game.AfterLoadAction = game =>
            {
                Game = game;
                LoadingDoneCount++;
                _loaded.Set();
            };
            _mainThread = new Thread(() => ExitCode = Host.Program.Run(LaunchArguments, TextWriter.Null));
            _mainThread.Start();
            Assert.True(_loaded.Wait(TimeSpan.FromSeconds(60)), "the game did not finish loading");
        }

        /// <summary>
        /// Runs the function on the game's thread, between two frames, and returns its result.
        /// </summary>
        public T OnGameThread<T>(Func<T> function)
        {
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Game.QueueAction(() =>
            {
                try
                {
                    result = function();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the game thread did not answer");
            if (error != null)
            {
                throw new Exception("on the game thread", error);
            }
            return result;
        }

        public void OnGameThread(Action action)
        {
            OnGameThread(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// Waits, frame after frame, until the condition holds on the game's thread.
        /// </summary>
        public void WaitUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!OnGameThread(condition))
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out waiting on the game");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            Game?.QueueAction(() => Game.Exit());
            _mainThread.Join(TimeSpan.FromSeconds(30));
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
