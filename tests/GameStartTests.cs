/*
 * Checks the game's start-up, using the shared app fixture that has already launched the game. The
 * tests check that the launch switches were read, that a logger set to off reports off until
 * another level is set, and that every load task had finished before loading-done was raised. A
 * second class starts the host as a separate dotnet process from a temporary copy of the build
 * folder with the stories descriptor removed. It polls that process's log file and expects the
 * failing load task to be logged while loading still finishes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using game;
using game.font;
using game.logger;
using game.ninepatch;
using game.story;
using game.text;
using game.texture;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every class in the "app" collection shares one AppFixture, so the game starts once, and
    /// xUnit runs these classes one after another rather than in parallel.
    /// </summary>
    [Collection("app")]
    public class GameStartTests
    {
        private readonly AppFixture _app;

        public GameStartTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void LaunchSwitchesAreReadFromTheIntent()
        {
            // These are the values the fixture's launch switches set: debug logging, level tile
            // 3,4, and no level named to open.
            Assert.True(LogManager.LogManagr.IsDebug);
            Assert.Equal(3, Game.LevelX);
            Assert.Equal(4, Game.LevelY);
            Assert.Null(Game.LevelToOpen);
        }

        [Fact]
        public void LoggingSwitchedOffReportsOffUntilALevelIsSetAgain()
        {
            ILogManager logs = LogManager.LogManagr;
            // The finally block puts the shared logger back to debug even if an assert fails, so
            // later tests still get debug logging.
            try
            {
                logs.SetToOff();
                Assert.True(logs.IsOff);
            }
            finally
            {
                logs.SetToDebug();
            }
            Assert.False(logs.IsOff);
            Assert.True(logs.IsDebug);
        }

        [Fact]
        public void EveryLoadTaskRunsBeforeLoadingDone()
        {
            // Must be exactly 1: loading-done is raised once, after the last task.
            Assert.Equal(1, _app.LoadingDoneCount);
            Assert.Contains(StoryManager.Instance.Stories, story => story.Id == "main" && story.Label == "New story");
            Assert.Equal("New story", TextManager.Instance.GetText("story.main"));
            Assert.NotNull(NinepatchManager.Instance.GetNinepatchData("ui_box_white").CenterTexture);
            Assert.NotNull(BitmapFontsManager.Instance.GetFont().Atlas.Texture);
            Assert.NotNull(TextureManager.Instance.GetTexture("ui_box_white").TextureAtlas.Texture);
        }
    }

    public class LoaderFailureTests
    {
        /// <summary>
        /// The game started from a copy of its folder (files linked, the host's own copied, so the copy is its base
        /// folder) whose stories descriptor is missing: the story parsing load task throws.
        /// </summary>
        [Fact]
        public void ALoadTaskThatThrowsIsLoggedAndLoadingStillFinishes()
        {
            // A Guid in the folder name keeps separate runs from sharing a folder.
            var app = Path.Combine(Path.GetTempPath(), "bento-loader-" + Guid.NewGuid());
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(app, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                if (Path.GetFileName(file).StartsWith("host."))
                {
                    File.Copy(file, copy);
                }
                else
                {
                    // Linking avoids copying the content. Deleting the linked stories.xnb below
                    // removes only the link and leaves the build folder's own file in place.
                    File.CreateSymbolicLink(copy, file);
                }
            }
            File.Delete(Path.Combine(app, "Content", "data", "stories.xnb"));
            // This folder is derived from XDG_DATA_HOME, which is set below, so the started game
            // writes its files, including the log, inside the temporary copy.
            var files = Path.Combine(app, "data", "com.bento.app", "files");
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { Path.Combine(app, "host.dll"), "-n", "bento.BentoGameActivity", "-a", "com.bento.app" })
            {
                start.ArgumentList.Add(arg);
            }
            start.Environment["XDG_DATA_HOME"] = Path.Combine(app, "data");
            using var host = Process.Start(start);
            var log = "";
            try
            {
                var deadline = DateTime.UtcNow.AddSeconds(60);
                // Polls every 200 ms for up to 60 seconds. It stops early once the log shows
                // loading finished or the host has exited.
                while (!log.Contains("Finished loading") && DateTime.UtcNow < deadline && !host.HasExited)
                {
                    Thread.Sleep(200);
                    // Takes the first log_*.txt that does not end in log_bento.txt. It stays null
                    // until the host has created the folder and the file.
                    var file = Directory.Exists(files) ? Directory.GetFiles(files, "log_*.txt").FirstOrDefault(f => !f.EndsWith("log_bento.txt")) : null;
                    if (file != null)
                    {
                        // FileShare.ReadWrite | FileShare.Delete lets this read succeed while the
                        // host still holds the file open for writing.
                        using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
                        log = reader.ReadToEnd();
                    }
                }
            }
            finally
            {
                // Kill(true) also ends child processes. Because it sits in finally, no host
                // outlives the test, even after a timeout.
                host.Kill(true);
                host.WaitForExit();
            }
            // The asserts run after the host is gone. On a timeout the log lacks these texts and
            // the test fails here.
            Assert.Contains("Error in load task : Story parsing", log);
            Assert.Contains("Finished loading", log);
        }
    }
}
