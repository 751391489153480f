/*
 * Drives the options menu of the running game with key events and reads the results back from the
 * settings singleton, always on the game thread through the fixture. OpenOptions starts from a
 * freshly shown start menu and opens the options with a back action that shows the start menu
 * again. That start menu is the screen Leave waits for after Escape. Each test restores the values
 * it changed and ends on the start menu, because later tests in the same collection share the
 * running game and its saved settings file.
 */
using System.IO;
using System.Linq;
using game.input;
using game.setting;
using game.sound;
using game.text;
using game.ui;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The options menu of the running game and the settings it keeps. Each test puts back what it changed.
    /// </summary>
    [Collection("app")]
    public class OptionsTests
    {
        // navigation order of the options menu
        private const int LimitFlash = 1, Music = 2, Language = 5;

        private readonly AppFixture _app;

        public OptionsTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Opens the options as the start menu does, with the given row selected.
        /// </summary>
        private OptionMenu OpenOptions(int row)
        {
            ScreensTests.ShowStartMenu(_app);
            _app.OnGameThread(() => UiComponent.Instance.ShowOptions(() => UiComponent.Instance.ShowStartMenu()));
            var menu = ScreensTests.WaitForScreen<OptionMenu>(_app);
            // The row is selected directly, so a test's first key acts on the wanted row whatever
            // was selected before.
            _app.OnGameThread(() => menu.SelectButton(row));
            return menu;
        }

        private void Leave()
        {
            ScreensTests.Key(_app, Keys.Escape);
            ScreensTests.WaitForScreen<StartMenu>(_app);
        }

        [Fact]
        public void LeavingTheOptionsWritesTheSettingsFileThatTheNextStartReads()
        {
            var file = Path.Combine(_app.FilesFolder, "saves", SettingsManager.SETTINGS_FILE);
            bool before = _app.OnGameThread(() => SettingsManager.Instance.LimitFlash);
            OpenOptions(LimitFlash);
            ScreensTests.Key(_app, Keys.Enter);
            Assert.Equal(!before, _app.OnGameThread(() => SettingsManager.Instance.LimitFlash));
            // With no file yet, the default time is older than any write, so the check after
            // leaving still holds.
            var written = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : default;
            Leave();
            Assert.True(File.GetLastWriteTimeUtc(file) > written, "leaving saves the settings");

            bool readBack = _app.OnGameThread(() =>
            {
                // The in-memory value is set back first, so reading !before afterwards can only
                // come from the file written on leaving.
                SettingsManager.Instance.LimitFlash = before;
                SettingsManager.Instance.ReadSettings();
                bool value = SettingsManager.Instance.LimitFlash;
                // The original value is saved again, so the file on disk ends as it was before the
                // test.
                SettingsManager.Instance.LimitFlash = before;
                SettingsManager.Instance.SaveSettings();
                return value;
            });
            Assert.Equal(!before, readBack);
        }

        [Fact]
        public void RightOnTheLanguageRowSwitchesTheTextsAndWrapsBackToTheFirstLanguage()
        {
            OpenOptions(Language);
            ScreensTests.Key(_app, Keys.Right);
            // Changing the language rebuilds the menu. The new instance is waited for and the next
            // selection is made on it, not on the old menu.
            var reloaded = ScreensTests.WaitForScreen<OptionMenu>(_app);
            Assert.Equal(("fr", "Retour"), _app.OnGameThread(() => (SettingsManager.Instance.Locale, TextManager.Instance.GetText("button.back"))));

            _app.OnGameThread(() => reloaded.SelectButton(Language));
            ScreensTests.Key(_app, Keys.Right);
            ScreensTests.WaitForScreen<OptionMenu>(_app);
            Assert.Equal(("en", "Back"), _app.OnGameThread(() => (SettingsManager.Instance.Locale, TextManager.Instance.GetText("button.back"))));
            Leave();
        }

        [Fact]
        public void ASavedLanguageWithoutTextsFallsBackToTheDefault()
        {
            var (fallback, after) = _app.OnGameThread(() =>
            {
                var saved = SettingsManager.Instance.Locale;
                // A locale with no texts is saved and read back. The value read must be the
                // default, and the default must itself be one of the available locales.
                SettingsManager.Instance.Locale = "xx";
                SettingsManager.Instance.SaveSettings();
                SettingsManager.Instance.ReadSettings();
                var read = SettingsManager.Instance.Locale;
                SettingsManager.Instance.Locale = saved;
                SettingsManager.Instance.SaveSettings();
                return (SettingsGeneral.LOCALE.DefaultValue, read);
            });
            Assert.Equal(fallback, after);
            Assert.Contains(after, _app.OnGameThread(() => SettingsManager.Instance.AvailableLocales));
        }

        [Fact]
        public void EachShortPressOfAVolumeArrowStepsOnceUpTo99()
        {
            var (volume, maxVolume) = _app.OnGameThread(() => (SettingsManager.Instance.MusicVolume, SoundMusicComponent.Instance.MaxMusicVolume));
            // Starting at 96, four steps would reach 100. The steps go 97, 98, 99, the fourth
            // stays at 99, and the music component's maximum follows as 0.99.
            _app.OnGameThread(() => SettingsManager.Instance.MusicVolume = 96);
            var menu = OpenOptions(Music);
            var arrow = _app.OnGameThread(() => ExtrasTests.Tree(menu).OfType<TextButton>().Single(button => button.Id == "next-music"));
            for (int i = 0; i < 4; i++)
            {
                // a press and a release, each followed by a frame of no time, so no repeat is due
                _app.OnGameThread(() =>
                {
                    UiComponent.Instance.KeyPressed(new KeyEvent { Key = Keys.Right, Pressed = true, AutoRepeat = true });
                    arrow.Update(0);
                    UiComponent.Instance.KeyReleased(new KeyEvent { Key = Keys.Right, Released = true });
                    arrow.Update(0);
                });
            }
            Assert.Equal((99, 0.99f), _app.OnGameThread(() => (SettingsManager.Instance.MusicVolume, SoundMusicComponent.Instance.MaxMusicVolume)));

            _app.OnGameThread(() =>
            {
                // Both values are set back directly, before Leave saves the settings, so the saved
                // file keeps the original volume.
                SettingsManager.Instance.MusicVolume = volume;
                SoundMusicComponent.Instance.MaxMusicVolume = maxVolume;
            });
            Leave();
        }
    }
}
