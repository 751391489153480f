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
            Assert.True(LogManager.LogManagr.IsDebug);
            Assert.Equal(3, Game.LevelX);
            Assert.Equal(4, Game.LevelY);
            Assert.Null(Game.LevelToOpen);
        }

        [Fact]
        public void EveryLoadTaskRunsBeforeLoadingDone()
        {
            Assert.Equal(1, _app.LoadingDoneCount);
            Assert.Contains(StoryManager.Instance.Stories, story => story.Id == "main" && story.Label == "New story");
            Assert.Equal("New story", TextManager.Instance.GetText("story.main"));
            Assert.NotNull(NinepatchManager.Instance.GetNinepatchData("ui_box_white").CenterTexture);
            Assert.NotNull(BitmapFontsManager.Instance.GetFont().Atlas.Texture);
            Assert.NotNull(TextureManager.Instance.GetTexture("ui_box_white").TextureAtlas.Texture);
        }
    }
}
