using System;
using System.IO;
using game;
using game.font;
using game.logger;
using game.ninepatch;
using game.sound;
using game.story;
using game.text;
using game.texture;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the game activity once, as the host starts it, with launch switches, and closes the game as soon as
    /// loading is done.
    /// </summary>
    public class GameStart
    {
        public bool LoadingDone;

        public int ExitCode;

        public GameStart()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "bento-tests-" + Guid.NewGuid()));
            Game.AfterLoadAction = game =>
            {
                LoadingDone = true;
                game.Exit();
            };
            ExitCode = Host.Program.Run(new[]
            {
                "-n", "bento.BentoGameActivity", "-a", "com.bento.app",
                "-e", "ddebug", "1", "-e", "nosound", "1", "-e", "level", "test_level", "-e", "x", "3", "-e", "y", "4"
            }, TextWriter.Null);
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameStart>
    {
    }

    [Collection("game")]
    public class GameStartTests
    {
        private readonly GameStart _start;

        public GameStartTests(GameStart start)
        {
            _start = start;
        }

        [Fact]
        public void LaunchSwitchesAreReadFromTheIntent()
        {
            Assert.Equal(0, _start.ExitCode);
            Assert.True(Game.Debug);
            Assert.True(SoundMusicComponent.DISABLED);
            Assert.True(LogManager.LogManagr.IsDebug);
            Assert.Equal("test_level", Game.LevelToOpen);
            Assert.Equal(3, Game.LevelX);
            Assert.Equal(4, Game.LevelY);
        }

        [Fact]
        public void EveryLoadTaskRunsBeforeLoadingDone()
        {
            Assert.True(_start.LoadingDone);
            Assert.Equal("New story", StoryManager.Instance.CurrentStory.Label);
            Assert.Equal("New story", TextManager.Instance.GetText("story.main"));
            Assert.NotNull(NinepatchManager.Instance.GetNinepatchData("ui_box_white").CenterTexture);
            Assert.NotNull(BitmapFontsManager.Instance.GetFont().Atlas.Texture);
            Assert.NotNull(TextureManager.Instance.GetTexture("ui_box_white").TextureAtlas.Texture);
        }
    }
}
