/*
 * Drives the extras menu and its screens with keys, as a player would. OpenFromExtras waits for
 * the start or extras menu, opens the extras, selects a button by its navigation index, presses
 * Enter and waits for the screen's type. BackToExtrasThenStart then leaves with Escape. Tree
 * flattens a UI subtree so tests can find items by type or id, and every read of game state goes
 * through OnGameThread. The helpers are internal so that other test classes, such as the
 * achievement tests, can use them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using game.font;
using game.input;
using game.manager;
using game.sound;
using game.ui;
using game.video;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The extras menu and its screens, driven by keys as a player would, from the running game.
    /// </summary>
    [Collection("app")]
    public class ExtrasTests
    {
        // navigation order of the extras menu (the achievements entry shows with the local manager)
        internal const int Achievements = 0, VideoClub = 1, Gallery = 3, Soundtrack = 4, Credits = 5, Social = 6;

        private readonly AppFixture _app;

        public ExtrasTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Pre-order: the item first, then each child's subtree in child order, so First and
        /// ElementAt follow the order of the children.
        /// </summary>
        internal static IEnumerable<UiItem> Tree(UiItem item) => new[] { item }.Concat(item.Children.SelectMany(Tree));

        internal static void Press(AppFixture app, Keys key) =>
            app.OnGameThread(() => UiComponent.Instance.KeyPressed(new KeyEvent { Key = key, Pressed = true }));

        internal static T WaitForScreen<T>(AppFixture app) where T : UiItem
        {
            // NextUiItem being null means no transition is pending, so the screen returned is the
            // settled one and not one about to be replaced.
            app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is T && UiComponent.Instance.NextUiItem == null);
            return app.OnGameThread(() => (T)UiComponent.Instance.CurrentUiItem);
        }

        /// <summary>
        /// From the start menu or the extras (after the warning and the splash at launch), as a player does.
        /// </summary>
        internal static T OpenFromExtras<T>(AppFixture app, int button) where T : UiItem
        {
            app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is StartMenu or ExtrasMenu);
            app.OnGameThread(() => UiComponent.Instance.ShowExtrasMenu());
            var menu = WaitForScreen<ExtrasMenu>(app);
            // The index follows the navigation order given by the constants at the top of the
            // class.
            app.OnGameThread(() => menu.SelectButton(button));
            Press(app, Keys.Enter);
            return WaitForScreen<T>(app);
        }

        /// <summary>
        /// Escape leaves the screen for the extras menu; the test then goes back to the start menu.
        /// </summary>
        internal static void BackToExtrasThenStart(AppFixture app)
        {
            Press(app, Keys.Escape);
            WaitForScreen<ExtrasMenu>(app);
            app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
            WaitForScreen<StartMenu>(app);
        }

        [Fact]
        public void GalleryListsThePicturesOpensOneZoomedToTheScreenAndAnyKeyClosesIt()
        {
            var gallery = OpenFromExtras<ImagesScreen>(_app, Gallery);
            // Captions are compared in list order, so this checks both which pictures are listed
            // and their order.
            var captions = _app.OnGameThread(() => Tree(gallery).OfType<ImageItem>().Select(item => item.Name).ToList());
            Assert.Equal(new[] { "art_01_lobby", "art_02_office", "art_03_archive", "art_04_basement", "art_05_rooftop", "art_06_elevator", "art_07_library", "art_08_garden" }, captions);

            _app.OnGameThread(() => gallery.SelectItem(1));
            Press(_app, Keys.Enter);
            var (shown, name, x, y, w, h, screenW, screenH) = _app.OnGameThread(() =>
            {
                gallery.Update(0);
                // The last image with the id "foreground" is taken as the picture that was opened.
                var picture = gallery.Children.OfType<Image>().Last(image => image.Id == "foreground");
                return (gallery.ShowingImage, picture.Texture.Name, picture.X, picture.Y, picture.Width, picture.Height, gallery.Width, gallery.Height);
            });
            Assert.True(shown);
            Assert.Equal("art_02_office", name);
            // the whole 320x240 picture fits 95% of the screen, centred, in its own proportions, never enlarged
            Assert.True(w <= screenW * 0.95 + 1 && h <= screenH * 0.95 + 1 && w <= 320 * 0.95 + 1);
            // Proportions are kept: with h = 228, w must be 304, within 1.5 pixels.
            Assert.Equal(320 * h / 240.0, w, 1.5);
            // Centred: for example, on an 800x480 screen a 304x228 picture sits at (248, 126).
            Assert.Equal(((screenW - w) / 2, (screenH - h) / 2), (x, y));

            // a key while the picture is shown only closes it: the list stays on the same item
            Press(_app, Keys.Down);
            Assert.False(_app.OnGameThread(() => gallery.ShowingImage));
            Assert.True(_app.OnGameThread(() => Tree(gallery).OfType<ImageItem>().ElementAt(1).Selected));
            BackToExtrasThenStart(_app);
        }

        [Fact]
        public void AGalleryOfTwoPicturesShowsThemFromTheTopWithNoUpArrow()
        {
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is StartMenu or ExtrasMenu);
            _app.OnGameThread(() => UiComponent.Instance.ShowImagesScreen("button.gallery", "ui_ico_gallery", "ui_start_background_02", new List<string> { "art_01_lobby", "art_02_office" }));
            var gallery = WaitForScreen<ImagesScreen>(_app);
            var (top, firstY, upArrow) = _app.OnGameThread(() =>
            {
                var list = Tree(gallery).OfType<Ninepatch>().Single(item => item.Id == "load-container");
                var first = Tree(gallery).OfType<ImageItem>().First();
                // With only two pictures, the first item must sit at the content height less its
                // own height, and the up arrow must stay hidden.
                return (list.ContentItem.Height - first.Height, first.Y, Tree(gallery).OfType<Image>().Single(image => image.Id.StartsWith("arrow-up-")).Visible);
            });
            Assert.Equal(top, firstY);
            Assert.False(upArrow);
            BackToExtrasThenStart(_app);
        }

        [Fact]
        public void SoundtrackPlaysATrackStopsItAgainAndGoesOnToTheNextWhenItEnds()
        {
            var ost = OpenFromExtras<OstScreen>(_app, Soundtrack);
            // 41 tracks, so index 40 below is the last one.
            Assert.Equal(41, _app.OnGameThread(() => Tree(ost).OfType<OstItem>().Count()));
            string Playing() => SoundMusicComponent.Instance.IsMusicChannelPlaying(SoundMusicComponent.CHANNEL_MUSIC_1)
                ? SoundMusicComponent.Instance.PlayingMusicChannel1.Music.Name : null;

            _app.OnGameThread(() => ost.SelectItem(0));
            Press(_app, Keys.Enter);
            Assert.Equal("meet_and_greet_01", _app.OnGameThread(Playing));
            // Enter on the playing track stops it.
            Press(_app, Keys.Enter);
            Assert.Null(_app.OnGameThread(Playing));

            // the last track is followed by the first one once it has played to its end
            _app.OnGameThread(() => ost.SelectItem(40));
            Press(_app, Keys.Enter);
            Assert.Equal("starry eyes", _app.OnGameThread(Playing));
            // The wait allows up to 6 s for the last track to end and playback to move on to the
            // first.
            _app.WaitUntil(() => Playing() == "meet_and_greet_01", 6000);
            Assert.True(_app.OnGameThread(() => Tree(ost).OfType<OstItem>().First().Playing));

            BackToExtrasThenStart(_app);
            // Leaving the screen stops the music.
            Assert.Null(_app.OnGameThread(Playing));
        }

        [Fact]
        public void CreditsScrollTheBundleTextThenTheSoundCreditsAndReturnToTheExtrasAtTheEnd()
        {
            var credits = OpenFromExtras<CreditsScreen>(_app, Credits);
            var lines = _app.OnGameThread(() => Tree(credits).OfType<BitmapText>().Where(text => text.Id == "credits-line").ToList());
            // Headings are the lines set in the bold font.
            var headings = _app.OnGameThread(() => lines.Where(line => line.Font == BitmapFontsManager.Instance.GetBoldFont()).Select(line => line.Text).ToList());
            Assert.Equal(new[] { "Credits", "Game", "Engine", "Fonts", "Sound", "Music", "Thanks" }, headings);

            int y = _app.OnGameThread(() => lines[0].Y);
            // The first line must move more than 2 on its own, which shows the credits scroll
            // without any key being pressed.
            _app.WaitUntil(() => lines[0].Y > y + 2);

            // each 16 ms step moves the lines up by one, until the last one has left the screen
            _app.OnGameThread(() =>
            {
                // Steps the screen directly, 16 ms at a time, instead of waiting in real time.
                // NextUiItem being set means the screen has asked to leave, and the cap of 5000
                // steps keeps the loop finite if it never does.
                for (int i = 0; i < 5000 && UiComponent.Instance.NextUiItem == null; i++)
                {
                    credits.Update(16);
                }
            });
            WaitForScreen<ExtrasMenu>(_app);
            _app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
            WaitForScreen<StartMenu>(_app);
        }

        [Fact]
        public void AchievementListShowsUnlockedAndLockedEntriesAndTheCount()
        {
            _app.OnGameThread(() =>
            {
                AchievementManager.Instance.ResetAchievements();
                AchievementManager.Instance.UnlockAllAchievements();
                // Leaves exactly one entry locked, so the count must read 5/6 and that entry's
                // icon must use its _off texture.
                AchievementManager.Instance.LockAchievement("achievement_start");
            });
            var screen = OpenFromExtras<AchievementScreen>(_app, Achievements);
            var (icons, count) = _app.OnGameThread(() => (
                Tree(screen).OfType<Image>().Where(image => image.Id.StartsWith("icon-")).ToDictionary(image => image.Id, image => image.Texture.Name),
                Tree(screen).OfType<Label>().Single(label => label.Id == "progress-text").Text));
            Assert.Equal(6, icons.Count);
            Assert.Equal("ui_achievement_start_off", icons["icon-achievement_start"]);
            Assert.Equal("ui_achievement_save", icons["icon-achievement_save"]);
            Assert.Equal("5/6", count);
            BackToExtrasThenStart(_app);
        }

        [Fact]
        public void VideoListAndSocialLinksOpenFromTheExtrasAndCloseBackToThem()
        {
            List<string> Listed(VideosScreen screen) =>
                _app.OnGameThread(() => Tree(screen).OfType<TextButton>().Select(button => button.Id).Where(id => id.StartsWith("video-")).ToList());
            // The list is expected to be empty before Tape_01 is played below.
            Assert.Empty(Listed(OpenFromExtras<VideosScreen>(_app, VideoClub)));
            Press(_app, Keys.Escape);
            WaitForScreen<ExtrasMenu>(_app);

            // once watched (a level's script plays it), a video is listed
            _app.OnGameThread(() => CutsceneComponent.Instance.PlayCutscene("Tape_01", null));
            _app.OnGameThread(() => CutsceneComponent.Instance.Abort());
            _app.WaitUntil(() => !CutsceneComponent.Instance.IsPlaying, 2000);
            _app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
            Assert.Equal(new[] { "video-Tape_01" }, Listed(OpenFromExtras<VideosScreen>(_app, VideoClub)));
            Press(_app, Keys.Escape);
            WaitForScreen<ExtrasMenu>(_app);

            var links = OpenFromExtras<LinkScreen>(_app, Social);
            // The social screen must hold the website link item.
            Assert.Contains(_app.OnGameThread(() => Tree(links).Select(item => item.Id).ToList()), id => id == "link-link.website");
            BackToExtrasThenStart(_app);
        }
    }
}
