/*
 * Runs the launch sequence, the start menu and several text displays of the running game, sending
 * key, pad, mouse and touch events straight into the UI component on the game thread. The static
 * helpers Key, Pad, WaitForScreen and ShowStartMenu are shared with the other test classes.
 * ShowStartMenu waits past the launch screens, shows the start menu with nothing selected and
 * returns where new game sits, and the navigation tests count their presses from that. The launch
 * test reads the log file, so it can check screens already shown and how long each stayed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using game.input;
using game.persistence;
using game.screen;
using game.ui;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The launch screens and the start menu of the running game, driven as a player does.
    /// </summary>
    [Collection("app")]
    public class ScreensTests
    {
        private readonly AppFixture _app;

        public ScreensTests(AppFixture app)
        {
            _app = app;
        }

        internal static void Key(AppFixture app, Keys key, bool autoRepeat = false) =>
            app.OnGameThread(() => UiComponent.Instance.KeyPressed(new KeyEvent { Key = key, Pressed = true, AutoRepeat = autoRepeat }));

        internal static void Pad(AppFixture app, GamepadButton button) =>
            app.OnGameThread(() => UiComponent.Instance.ButtonPressed(new GamepadEvent { Button = button, Pressed = true }));

        internal static T WaitForScreen<T>(AppFixture app) where T : UiItem
        {
            // Waiting on both conditions keeps a screen still changing from counting. The cast is
            // done on the game thread after the wait.
            app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is T && UiComponent.Instance.NextUiItem == null);
            return app.OnGameThread(() => (T)UiComponent.Instance.CurrentUiItem);
        }

        /// <summary>
        /// The start menu, shown with nothing selected; returns the index of "new game" (continue comes first when
        /// there are saves).
        /// </summary>
        internal static int ShowStartMenu(AppFixture app)
        {
            // The start menu is shown only once a screen other than the warning or the splash is
            // current.
            app.WaitUntil(() => UiComponent.Instance.CurrentUiItem != null && UiComponent.Instance.CurrentUiItem is not (EpilepsyWarningScreen or SplashScreen));
            app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
            var menu = WaitForScreen<StartMenu>(app);
            return app.OnGameThread(() =>
            {
                // Selecting -1 clears the selection, so the first Down selects index 0. With
                // saves, a continue entry takes index 0 and new game moves to 1.
                menu.SelectButton(-1);
                return PersistenceManager.Instance.GetRecordCount() == 0 ? 0 : 1;
            });
        }

        [Fact]
        public void LaunchShowsTheWarningForFiveSecondsThenTheSplashThenTheStartMenu()
        {
            var log = Directory.GetFiles(_app.FilesFolder, "log_*.txt").Single(file => !file.EndsWith("log_bento.txt"));
            var shown = Array.Empty<(TimeSpan Time, string Id)>();
            _app.WaitUntil(() =>
            {
                // The file is opened with read, write and delete sharing, so it can be read while
                // the game keeps it open for writing.
                using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
                // Each match gives the time stamp of a UI change and the id of the container
                // shown. The wait ends once three changes are logged.
                shown = Regex.Matches(reader.ReadToEnd(), @"\[(\d\d:\d\d:\d\d\.\d+)\] : +UiComponent:  Displaying UI component : (\S+)")
                    .Select(m => (TimeSpan.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), m.Groups[2].Value)).ToArray();
                return shown.Length >= 3;
            }, 30000);
            Assert.Equal(new[] { "epilepsy-container", "splash-container", "start-menu-container" }, shown.Take(3).Select(s => s.Id));
            // Only the gap between the first two entries is measured, which is the warning's time
            // on screen before the splash.
            Assert.True(shown[1].Time - shown[0].Time >= TimeSpan.FromMilliseconds(5000), "the warning stays 5 s");
        }

        [Fact]
        public void ArrowKeysMoveThroughTheStartMenuEnterOpensTheEntryAndEscapeLeavesIt()
        {
            int first = ShowStartMenu(_app);
            Key(_app, Keys.Up); // nothing selected: up selects nothing
            for (int round = 0; round < 2; round++) // back on the menu, the selection starts again from nothing
            {
                // From nothing selected, first + 2 presses land on index first + 1, the entry
                // after new game. For example, with saves first is 1, and three presses select 0,
                // 1, then 2.
                for (int i = 0; i <= first + 1; i++)
                {
                    Key(_app, Keys.Down);
                }
                Key(_app, Keys.Enter);
                WaitForScreen<OptionMenu>(_app);

                Key(_app, Keys.Escape);
                WaitForScreen<StartMenu>(_app);
            }
        }

        [Fact]
        public void PadDownAndSelectOpenAnEntryAndPadBackReturns()
        {
            int first = ShowStartMenu(_app);
            // One press more than the keyboard test, so the selection lands on index first + 2,
            // the extras entry.
            for (int i = 0; i <= first + 2; i++)
            {
                Pad(_app, GamepadButton.Down);
            }
            Pad(_app, GamepadButton.A);
            WaitForScreen<ExtrasMenu>(_app);

            Pad(_app, GamepadButton.B);
            WaitForScreen<StartMenu>(_app);
        }

        [Fact]
        public void AClickOnAnEntryOpensIt()
        {
            ShowStartMenu(_app);
            var (x, y) = _app.OnGameThread(() =>
            {
                var area = UiComponent.Instance.CurrentUiItem.Children.OfType<TextButton>().Single(b => b.Id == "options").InputRectangle;
                return (area.Center.X, area.Center.Y);
            });
            _app.OnGameThread(() =>
            {
                // The pointer is moved onto the button before the press, so the press goes to the
                // options entry; the release then completes the click.
                UiComponent.Instance.MouseMoved(new MouseEvent { MoveEvent = true, InputX = x, InputY = y });
                UiComponent.Instance.MousePressed(new MouseEvent { LeftButtonEvent = true });
            });
            _app.OnGameThread(() => UiComponent.Instance.MouseReleased(new MouseEvent { LeftButtonEvent = true }));
            WaitForScreen<OptionMenu>(_app);

            Key(_app, Keys.Escape);
            WaitForScreen<StartMenu>(_app);
        }

        [Fact]
        public void TheSplashIgnoresInputForHalfASecondThenAKeySkipsIt()
        {
            ShowStartMenu(_app);
            bool closed = false;
            // The close callback records the close and shows the start menu. The test can then
            // tell whether a key closed the splash, and it ends on the start menu.
            _app.OnGameThread(() => UiComponent.Instance.ShowSplashScreen().CloseCallback = () =>
            {
                closed = true;
                UiComponent.Instance.ShowStartMenu();
            });
            WaitForScreen<SplashScreen>(_app);
            // Pressed within the first half second, this key must not close the splash.
            Key(_app, Keys.Space);
            Assert.False(_app.OnGameThread(() => closed));

            // 600 ms passes the half-second window with some margin.
            System.Threading.Thread.Sleep(600);
            Key(_app, Keys.Space);
            Assert.True(_app.OnGameThread(() => closed));
            WaitForScreen<StartMenu>(_app);
        }

        /// <summary>
        /// The vertical span of a text's quads, from the lowest Y to the highest Y plus height.
        /// </summary>
        private static (float Bottom, float Top) Extent(UiItem text) =>
            (text.Quads.Min(q => q.Y), text.Quads.Max(q => q.Y + q.Height));

        [Fact]
        public void ASubtitleOfTwoLinesIsCentredInItsStrip()
        {
            ShowStartMenu(_app);
            var player = new game.video.SlideshowCutscenePlayer();
            var dialog = _app.OnGameThread(() =>
            {
                var subtitle = player.GetSubtitle();
                subtitle.Setup(game.text.TextManager.Instance.GetText("subtitle.cutscene_01.02"), false);
                player.ShowSubtitle(subtitle);
                return subtitle;
            });
            WaitForScreen<SubtitleDialog>(_app);
            // All letters must be revealed before measuring, so the quads cover both lines.
            _app.WaitUntil(() => !dialog.TextBitmapText.IsRevealing());
            var (strip, text, lines) = _app.OnGameThread(() =>
            {
                // The first child is taken as the strip behind the text. Its vertical middle is
                // compared with the text's, allowing one pixel either way.
                var background = dialog.Children[0];
                return (background.Y + background.Height / 2f, Extent(dialog.TextBitmapText),
                    dialog.TextBitmapText.Quads.OfType<BitmapChar>().Select(c => c.LineIndex).Distinct().Count());
            });
            Assert.Equal(2, lines);
            Assert.InRange((text.Bottom + text.Top) / 2, strip - 1, strip + 1);
            _app.OnGameThread(() => player.HideSubtitle(dialog));
        }

        [Fact]
        public void AToastOfOneLineAfterOneOfTwoFillsItsBox()
        {
            ShowStartMenu(_app);
            // The two-line toast comes first, so the one-line toast must shrink its box: its text
            // then spans exactly from 0 to the box height.
            foreach (var message in new[] { "Game Saved ...\nTwice", "Game Saved ..." })
            {
                var (text, box) = _app.OnGameThread(() =>
                {
                    UiComponent.Instance.ShowToast(message);
                    // The toast is read from a non-public field through reflection.
                    var toast = (Toast)typeof(UiComponent).GetField("_toast", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(UiComponent.Instance);
                    return (Extent(toast.ContentItem.Children.OfType<BitmapText>().Single()), toast.ContentItem.Height);
                });
                Assert.Equal((0f, (float)box), text);
            }
        }

        [Fact]
        public void TextKeepsItsIconsShadowsPlaceAndRevealWhenRedrawn()
        {
            ShowStartMenu(_app);
            _app.OnGameThread(() =>
            {
                var font = game.font.BitmapFontsManager.Instance.GetFont();
                var label = new Label("legend", font, "{ui_dialog2_border} Back : ");
                label.SetShadow(Microsoft.Xna.Framework.Color.Black);
                for (int i = 0; i < 20; i++)
                {
                    // Adding and dropping a trailing space changes the text on each pass. The icon
                    // quad must survive every rebuild.
                    label.Text = i % 2 == 0 ? "{ui_dialog2_border} Back : " : "{ui_dialog2_border} Back :";
                    label.Update(0);
                }
                Assert.Contains(label.Quads, q => q.Texture?.Name == "ui_dialog2_border");

                // Pool chars in use are those created minus those still in the pool. Forcing five
                // redraws must leave that number unchanged.
                int taken = BitmapText.PoolBitmapChar.CreatedCount - BitmapText.PoolBitmapChar.Count;
                for (int i = 0; i < 5; i++)
                {
                    label.Need3DUpdate = true;
                    label.Update(0);
                }
                Assert.Equal(taken, BitmapText.PoolBitmapChar.CreatedCount - BitmapText.PoolBitmapChar.Count);

                float left = label.Quads.Min(q => q.X);
                // Two moves before one update must land at the last X, so the left edge goes to
                // left + 30, not left + 40.
                label.X = 10;
                label.X = 30;
                label.Update(0);
                Assert.Equal(left + 30, label.Quads.Min(q => q.X));

                // Three lines after an empty one: their six letters are not all out after three letters' time.
                var text = new BitmapText("reveal", font, "ab\n\ncd\nef\ngh", 0, 0, 0, 200, 0);
                text.StartReveal(0, 3, 40);
                text.Update(48);
                Assert.True(text.IsRevealing());
                label.Hide();
                text.Hide();
            });
        }
    }
}
