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
            app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is T && UiComponent.Instance.NextUiItem == null);
            return app.OnGameThread(() => (T)UiComponent.Instance.CurrentUiItem);
        }

        /// <summary>
        /// The start menu, shown with nothing selected; returns the index of "new game" (continue comes first when
        /// there are saves).
        /// </summary>
        internal static int ShowStartMenu(AppFixture app)
        {
            app.WaitUntil(() => UiComponent.Instance.CurrentUiItem != null && UiComponent.Instance.CurrentUiItem is not (EpilepsyWarningScreen or SplashScreen));
            app.OnGameThread(() => UiComponent.Instance.ShowStartMenu());
            var menu = WaitForScreen<StartMenu>(app);
            return app.OnGameThread(() =>
            {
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
                using var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
                shown = Regex.Matches(reader.ReadToEnd(), @"\[(\d\d:\d\d:\d\d\.\d+)\] : +UiComponent:  Displaying UI component : (\S+)")
                    .Select(m => (TimeSpan.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), m.Groups[2].Value)).ToArray();
                return shown.Length >= 3;
            }, 30000);
            Assert.Equal(new[] { "epilepsy-container", "splash-container", "start-menu-container" }, shown.Take(3).Select(s => s.Id));
            Assert.True(shown[1].Time - shown[0].Time >= TimeSpan.FromMilliseconds(5000), "the warning stays 5 s");
        }

        [Fact]
        public void ArrowKeysMoveThroughTheStartMenuEnterOpensTheEntryAndEscapeLeavesIt()
        {
            int first = ShowStartMenu(_app);
            Key(_app, Keys.Up); // nothing selected: up selects nothing
            for (int round = 0; round < 2; round++) // back on the menu, the selection starts again from nothing
            {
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
            _app.OnGameThread(() => UiComponent.Instance.ShowSplashScreen().CloseCallback = () =>
            {
                closed = true;
                UiComponent.Instance.ShowStartMenu();
            });
            WaitForScreen<SplashScreen>(_app);
            Key(_app, Keys.Space);
            Assert.False(_app.OnGameThread(() => closed));

            System.Threading.Thread.Sleep(600);
            Key(_app, Keys.Space);
            Assert.True(_app.OnGameThread(() => closed));
            WaitForScreen<StartMenu>(_app);
        }
    }
}
