/*
 * Builds and runs a full-screen options menu for language, sound volume, music volume, flash
 * limiting, pad binding and gamma, with a back button on top. The constructor places each row
 * inside the inner blue panel by moving a running x/y cursor, and it lists the focusable controls
 * in _buttons; keyboard and gamepad focus are an index into that list, moved by PreviousButton and
 * NextButton and applied by SelectButton. Each arrow row takes focus through its left arrow, and
 * the input handlers and SelectButton forward to the matching right arrow. Display lays the screen
 * out through Update, loads current values from SettingsManager and applies any pending selection.
 * Each value change is written to the settings and the sound component at once; Hide saves the
 * settings unless a language change is pending, which a static flag tracks and the back button
 * clears.
 */
using System;
using System.Collections.Generic;
using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.setting;
using game.sound;
using game.text;
using game.texture;
using game.util;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class OptionMenu : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(OptionMenu));

        /// <summary>
        /// Draw depth used for the container and its main layers; child controls inside the panel
        /// are created at depth 0.
        /// </summary>
        private static readonly int DefaultZ = 1;

        /// <summary>
        /// Panel width stays fixed at 340. The height set here is replaced near the end of the
        /// constructor by the height the rows actually use.
        /// </summary>
        private static readonly int MENU_WIDTH = 340;
        private static readonly int MENU_HEIGHT = 220;

        private readonly Ninepatch _menu;
        private readonly NinepatchData _menuNinepatchData;

        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;

        private readonly Ninepatch _title;

        /// <summary>
        /// Focusable controls, in the order that focus moves through them. An index into this list
        /// is the whole selection state, so the order of the Add calls sets the Up/Down order.
        /// </summary>
        private readonly List<Button> _buttons = [];

        private readonly List<Label> _labels = [];

        private readonly TextButton _closeButton;

        private readonly TextButton _resolutionLeftArrow;
        private readonly TextButton _resolutionRightArrow;
        private readonly Label _resolutionText;

        private readonly TextButton _windowLeftArrow;
        private readonly TextButton _windowRightArrow;
        private readonly Label _windowText;

        private readonly TextButton _applyButton;

        private readonly TextButton _gammaButton;

        private readonly Checkbox _limitFlashCheckbox;

        private readonly TextButton _bindKeysButton;
        private readonly TextButton _bindPadButton;

        private readonly TextButton _musicLeftArrow;
        private readonly TextButton _musicRightArrow;
        private readonly BitmapText _musicText;

        private readonly TextButton _soundLeftArrow;
        private readonly TextButton _soundRightArrow;
        private readonly BitmapText _soundText;

        private readonly TextButton _langLeftArrow;
        private readonly TextButton _langRightArrow;
        private readonly BitmapText _langText;

        /// <summary>
        /// Layout constants for the rows: every label starts at TEXT_OFFSET_X, a 160-wide column is
        /// kept for the label text and a 6-wide column for the colon, and TEXT_OFFSET_X separates
        /// the columns.
        /// </summary>
        private readonly int TEXT_OFFSET_X = 6;
        private readonly int TEXT_OFFSET_Y = 6;
        private readonly int TEXT_WIDTH = 160;
        private readonly int TEXT_DOT_WIDTH = 6;

        /// <summary>
        /// Both heights are worked out from the loaded font and textures in the constructor and
        /// then steer the vertical spacing between rows.
        /// </summary>
        private int _textHeight;
        private int _buttonHeight;

        /// <summary>
        /// Extra width added to the value boxes and wide buttons; the text centring in Update uses
        /// the same value, so both must change together.
        /// </summary>
        private readonly int COMPONENT_EXTRA_WIDTH = 30;

        /// <summary>
        /// Position of the focused control in _buttons; -1 means nothing has focus, which
        /// SelectButton stores when it is handed a control that is not in the list.
        /// </summary>
        private int _indexSelectedButton = 0;

        /// <summary>
        /// Called by the back button instead of hiding the current component. The gamma and pad
        /// screens pass it on when they reopen the options, so leaving through them keeps the same
        /// exit route.
        /// </summary>
        private Action? _closeCallback;

        /// <summary>
        /// Static, so a pending language change outlives the menu instance that is rebuilt after
        /// each change; Hide reads it and the back button clears it.
        /// </summary>
        private static bool LOCALE_CHANGED = false;

        private List<string>? _resolutions = null;

        private int _currentIndexResolutions = 0;
        private int _indexResolutions = 0;

        private string[] _windowModes = ["fullscreen", "windowed", "borderless"];
        private int _currentIndexWindowMode = 0;
        private int _indexWindowMode = 0;

        /// <summary>
        /// One-shot index that Display uses as the focus when the menu opens, then puts back to -1.
        /// </summary>
        private int _buttonIndexToSelectOnOpening = -1;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;

        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;

        /// <summary>
        /// Builds every child control once. Layout that depends on the screen size is left to
        /// Update, which Display calls each time the menu is shown.
        /// </summary>
        public OptionMenu() :
            base("menu-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            // Starts hidden; it becomes visible through Display.
            Visible = false;

            // A white box texture tinted black acts as the full-screen backdrop; Update stretches
            // it to the container size.
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_extras"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MENU_WIDTH, MENU_HEIGHT, false);
            AddChildComponent(_menu);

            var ninepatchDataWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            var ninepatchDataPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var ninepatchDataBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            var bitmapFontData = BitmapFontsManager.Instance.GetFont();
            var bitmapBoldFontData = BitmapFontsManager.Instance.GetBoldFont();
            var bitmapSmallFontData = BitmapFontsManager.Instance.GetDefaultFont();
            var bitmapSmallBoldFontData = BitmapFontsManager.Instance.GetDefaultBoldFont();

            // Row height for buttons is the font height plus the pink box's top and bottom insets,
            // raised to the checkbox texture height if that is taller. For example, a font 10 high
            // with insets 3 and 3 gives 16, and an 18-high checkbox raises it to 18.
            _buttonHeight = bitmapFontData.UiHeight + ninepatchDataPink.InsetBottom + ninepatchDataPink.InsetTop;
            var checkBoxHeight = TextureManager.Instance.GetTexture("ui_checkbox_not_checked").Height;

            // Without this the checkbox row could be taller than the spacing given to the other
            // rows.
            if (_buttonHeight < checkBoxHeight)
            {
                _buttonHeight = checkBoxHeight;
            }

            // Label rows advance by this height, while the controls row below advances by
            // _buttonHeight.
            _textHeight = bitmapFontData.UiHeight;

            // Running layout cursor in panel coordinates; each row resets x and moves y on by a
            // row height plus TEXT_OFFSET_Y.
            var xMenu = 4;
            var yMenu = 0;
            var xMenuPadding = 2;

            // Close button
            var closeButtonLabel = $"<   {TextManager.Instance.GetText("button.back")}";
            // This label is only used to measure the close text, so the back button can be sized
            // to the label width plus 8 pixels of padding.
            var sizeLabel = new Label("dummy", bitmapFontData, closeButtonLabel, 0, 0);
            _closeButton = new TextButton("back", ninepatchDataPink, ninepatchDataBlue, closeButtonLabel, bitmapFontData, Color.White, Pink, 0, 0, 0,
                sizeLabel.Width + xMenuPadding * 4, bitmapFontData.UiHeight + ninepatchDataPink.InsetBottom + ninepatchDataPink.InsetTop);

            // Runs on click, on Escape and on the gamepad back button. The static flag is cleared
            // before ClearAllComponents and before the close path, so a Hide reached afterwards
            // sees it as false and saves the settings.
            _closeButton.Callback = () =>
            {
                // After a language change every component is cleared, since each one was built
                // with text from the previous locale.
                if (LOCALE_CHANGED)
                {
                    LOCALE_CHANGED = false;
                    UiComponent.Instance.ClearAllComponents();
                }

                // Without a caller-supplied callback, closing just hides whatever component is
                // current.
                if (_closeCallback != null)
                {
                    _closeCallback();
                }
                else
                {
                    UiComponent.Instance.HideCurrentComponent();
                }
            };
            _closeButton.X = xMenu;
            _closeButton.Y = yMenu;
            _menu.AddChildComponent(_closeButton);

            // Rows start 24 pixels below the back button.
            xMenu = TEXT_OFFSET_X;
            yMenu += TEXT_OFFSET_Y * 4;

            // Language changer
            var langLabel = new Label("language-label", bitmapFontData, TextManager.Instance.GetText("text.options.language"), 0, 0);
            // Lang row trace with 15-wide arrows: label at x 6, colon at 172, left arrow at 184,
            // white box at 201 (arrow right edge plus 2) and 100 wide, text at 205, right arrow at
            // 303.
            langLabel.X = xMenu;
            langLabel.Y = yMenu;
            xMenu += TEXT_WIDTH + TEXT_OFFSET_X;

            var langDotLabel = new Label("music-dot-label", bitmapFontData, ":", 0, 0);
            langDotLabel.X = xMenu;
            langDotLabel.Y = yMenu;
            xMenu += TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            // Language left arrow
            _langLeftArrow = new TextButton("previous-lang", ninepatchDataPink, ninepatchDataBlue, "<", bitmapFontData, Color.White, Pink, 0, 0, 0, 15, _buttonHeight);
            // -1 and +1 are the only offsets ChangeLang's wrap-around handles.
            _langLeftArrow.Callback = () => { ChangeLang(-1); };
            _langLeftArrow.X = xMenu;
            _langLeftArrow.Y = yMenu;

            // Lang ninepatch
            var langNinepatch = new Ninepatch("lang-ninepatch", ninepatchDataWhite, xMenu + _langLeftArrow.Width + 2, yMenu, DefaultZ, 70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);
            // The text cursor moves past the left arrow, but Update later sets the text X again to
            // centre it in its box.
            xMenu += TEXT_OFFSET_X + _langLeftArrow.Width;

            _langText = new BitmapText("lang-text", bitmapFontData, "-", 0, 0);
            _langText.ColorSet(Blue);
            _langText.SingleLine = true;
            _langText.X = xMenu;
            // Vertically centres the single-line text in the row; a row 18 high with text 10 high
            // gives an offset of 4.
            _langText.Y = yMenu + (_buttonHeight - _langText.GetTextHeight()) / 2;
            // Skips the 62 + 30 wide text area so the right arrow lands just to the right of the
            // 100-wide box.
            xMenu += TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            // Language right arrow
            _langRightArrow = new TextButton("next-lang", ninepatchDataPink, ninepatchDataBlue, ">", bitmapFontData, Color.White, Pink, 0, 0, 0, 15, _buttonHeight);
            _langRightArrow.Callback = () => { ChangeLang(1); };
            _langRightArrow.X = xMenu;
            _langRightArrow.Y = yMenu;

            _menu.AddChildComponent(langLabel);
            _menu.AddChildComponent(langDotLabel);
            _menu.AddChildComponent(_langLeftArrow);
            _menu.AddChildComponent(langNinepatch);
            _menu.AddChildComponent(_langText);
            _menu.AddChildComponent(_langRightArrow);

            // Controls
            xMenu = TEXT_OFFSET_X + TEXT_WIDTH + TEXT_OFFSET_X + TEXT_DOT_WIDTH + TEXT_OFFSET_X;
            // The language row advances by the text height, not by _buttonHeight.
            yMenu += _textHeight + TEXT_OFFSET_Y;

            // Pad bind
            _bindPadButton = new TextButton("back", ninepatchDataPink,
                ninepatchDataBlue, TextManager.Instance.GetText("text.options.controls.pad"), bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                104 + COMPONENT_EXTRA_WIDTH, _buttonHeight);
            // Opens the gamepad screen, and its close callback reopens this menu with the same
            // close callback so the exit route is kept.
            _bindPadButton.Callback = () =>
            {
                UiComponent.Instance.ShowGamepadScreen().CloseCallback = () => { UiComponent.Instance.ShowOptions(_closeCallback); };
            };
            _bindPadButton.X = xMenu;
            _bindPadButton.Y = yMenu;

            //Keys bind
            _bindKeysButton = new TextButton("bindkeys", ninepatchDataPink,
                ninepatchDataBlue, TextManager.Instance.GetText("text.options.controls.keys"), bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                104, _buttonHeight);

            // The controls row reuses the arrow column at x 184 for its button and writes only the
            // label and colon here.
            xMenu = TEXT_OFFSET_X;
            var controlsLabel = new Label("controls-label", bitmapFontData, TextManager.Instance.GetText("text.options.controls"), 0, 0);
            controlsLabel.X = xMenu;
            controlsLabel.Y = yMenu;
            xMenu += TEXT_WIDTH + TEXT_OFFSET_X;

            var controlsDotLabel = new Label("controls-dot-label", bitmapFontData, ":", 0, 0);
            controlsDotLabel.X = xMenu;
            controlsDotLabel.Y = yMenu;

            _menu.AddChildComponent(controlsLabel);
            _menu.AddChildComponent(controlsDotLabel);
            _menu.AddChildComponent(_bindPadButton);

            // Sound volume
            xMenu = TEXT_OFFSET_X;
            // The controls row holds a button, so it advances by _buttonHeight.
            yMenu += _buttonHeight + TEXT_OFFSET_Y;

            var soundLabel = new Label("sound-label", bitmapFontData, TextManager.Instance.GetText("text.options.sound"), 0, 0);
            soundLabel.X = xMenu;
            soundLabel.Y = yMenu;
            xMenu += TEXT_WIDTH + TEXT_OFFSET_X;

            var soundDotLabel = new Label("sound-dot-label", bitmapFontData, ":", 0, 0);
            soundDotLabel.X = xMenu;
            soundDotLabel.Y = yMenu;
            xMenu += TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            // Sound down arrow
            _soundLeftArrow = new TextButton("previous-sound", ninepatchDataPink, ninepatchDataBlue, "<", bitmapFontData, Color.White, Pink, 0, 0, 0, 15, _buttonHeight);
            // Repeat is set on both volume arrows; the key and gamepad handlers drive them with
            // OnPressed and OnReleased on auto-repeat presses instead of a single OnUse.
            _soundLeftArrow.Callback = () => { ChangeSound(-1); };
            _soundLeftArrow.Repeat = true;
            _soundLeftArrow.X = xMenu;
            _soundLeftArrow.Y = yMenu;

            // Sound ninepatch
            var soundNinepatch = new Ninepatch("sound-ninepatch", ninepatchDataWhite, xMenu + _soundLeftArrow.Width + 2, yMenu, DefaultZ, 70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);
            // Same column steps as the language row, so the three value boxes line up.
            xMenu += TEXT_OFFSET_X + _soundLeftArrow.Width;

            _soundText = new BitmapText("sound-text", bitmapSmallFontData, "000", 0, 0);
            _soundText.ColorSet(Blue);
            _soundText.SingleLine = true;
            _soundText.X = xMenu;
            // The volume text uses the small font and starts as "000"; InitSound replaces it each
            // time the menu is shown.
            _soundText.Y = yMenu + (_buttonHeight - _soundText.GetTextHeight()) / 2;
            xMenu += TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            // Sound up arrow
            _soundRightArrow = new TextButton("next-sound", ninepatchDataPink, ninepatchDataBlue, ">", bitmapFontData, Color.White, Pink, 0, 0, 0, 15, _buttonHeight);
            _soundRightArrow.Callback = () => { ChangeSound(1); };
            _soundRightArrow.Repeat = true;
            _soundRightArrow.X = xMenu;
            _soundRightArrow.Y = yMenu;

            _menu.AddChildComponent(soundLabel);
            _menu.AddChildComponent(soundDotLabel);
            _menu.AddChildComponent(_soundLeftArrow);
            _menu.AddChildComponent(soundNinepatch);
            _menu.AddChildComponent(_soundText);
            _menu.AddChildComponent(_soundRightArrow);

            // Music volume
            xMenu = TEXT_OFFSET_X;
            // Next row: music volume, laid out on the same columns as sound.
            yMenu += _textHeight + TEXT_OFFSET_Y;

            var musicLabel = new Label("music-label", bitmapFontData, TextManager.Instance.GetText("text.options.music"), 0, 0);
            musicLabel.X = xMenu;
            musicLabel.Y = yMenu;
            xMenu += TEXT_WIDTH + TEXT_OFFSET_X;

            var musicDotLabel = new Label("music-dot-label", bitmapFontData, ":", 0, 0);
            musicDotLabel.X = xMenu;
            musicDotLabel.Y = yMenu;
            xMenu += TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            // Music left arrow
            _musicLeftArrow = new TextButton("previous-music", ninepatchDataPink, ninepatchDataBlue, "<", bitmapFontData, Color.White, Pink, 0, 0, 0, 15, _buttonHeight);
            _musicLeftArrow.Callback = () => { ChangeMusic(-1); };
            _musicLeftArrow.Repeat = true;
            _musicLeftArrow.X = xMenu;
            _musicLeftArrow.Y = yMenu;

            // Music ninepatch
            var musicNinepatch = new Ninepatch("music-ninepatch", ninepatchDataWhite, xMenu + _musicLeftArrow.Width + 2, yMenu, DefaultZ, 70 + COMPONENT_EXTRA_WIDTH, _buttonHeight, false);
            xMenu += TEXT_OFFSET_X + _musicLeftArrow.Width;

            _musicText = new BitmapText("music-text", bitmapSmallFontData, "000", 0, 0);
            _musicText.ColorSet(Blue);
            _musicText.SingleLine = true;
            _musicText.X = xMenu;
            _musicText.Y = yMenu + (_buttonHeight - _musicText.GetTextHeight()) / 2;
            xMenu += TEXT_OFFSET_X + 62 + COMPONENT_EXTRA_WIDTH;

            // Music right arrow
            _musicRightArrow = new TextButton("next-music", ninepatchDataPink, ninepatchDataBlue, ">", bitmapFontData, Color.White, Pink, 0, 0, 0, 15, _buttonHeight);
            _musicRightArrow.Callback = () => { ChangeMusic(1); };
            _musicRightArrow.Repeat = true;
            _musicRightArrow.X = xMenu;
            _musicRightArrow.Y = yMenu;

            _menu.AddChildComponent(musicLabel);
            _menu.AddChildComponent(musicDotLabel);
            _menu.AddChildComponent(_musicLeftArrow);
            _menu.AddChildComponent(musicNinepatch);
            _menu.AddChildComponent(_musicText);
            _menu.AddChildComponent(_musicRightArrow);

            // Limit flash
            xMenu = TEXT_OFFSET_X;
            // Next row: the limit-flash checkbox, placed where the arrows of the rows above begin.
            yMenu += _textHeight + TEXT_OFFSET_Y;

            var flashLabel = new Label("flash-label", bitmapFontData, TextManager.Instance.GetText("text.options.limit_flash"), 0, 0);
            flashLabel.X = xMenu;
            flashLabel.Y = yMenu;
            xMenu += TEXT_WIDTH + TEXT_OFFSET_X;

            var flashDotLabel = new Label("flash-dot-label", bitmapFontData, ":", 0, 0);
            flashDotLabel.X = xMenu;
            flashDotLabel.Y = yMenu;
            xMenu += TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            // The checkbox takes four textures, unchecked and checked in normal and "_on"
            // variants, each with a white tint.
            _limitFlashCheckbox = new Checkbox("flash-check", TextureManager.Instance.GetTexture("ui_checkbox_not_checked"), TextureManager.Instance.GetTexture("ui_checkbox_checked"), Color.White,
                TextureManager.Instance.GetTexture("ui_checkbox_not_checked_on"), TextureManager.Instance.GetTexture("ui_checkbox_checked_on"), Color.White, 0, 0, 0);
            // The callback reads the checkbox's Selected state and stores it as a string setting.
            _limitFlashCheckbox.Callback = () => { ChangeLimitFlash(); };
            _limitFlashCheckbox.X = xMenu;
            _limitFlashCheckbox.Y = yMenu;

            _menu.AddChildComponent(flashLabel);
            _menu.AddChildComponent(flashDotLabel);
            _menu.AddChildComponent(_limitFlashCheckbox);

            // Gamma
            yMenu += _textHeight + TEXT_OFFSET_Y;
            // The gamma button sits in the arrow column at x 184, like the pad button.
            xMenu = TEXT_OFFSET_X + TEXT_WIDTH + TEXT_OFFSET_X + TEXT_DOT_WIDTH + TEXT_OFFSET_X;

            _gammaButton = new TextButton("gamma-button", ninepatchDataPink,
                ninepatchDataBlue, TextManager.Instance.GetText("text.options.gamma"), bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                104 + COMPONENT_EXTRA_WIDTH, _buttonHeight);
            // Same return path as the pad button: leaving the gamma screen reopens the options
            // with the same close callback.
            _gammaButton.Callback = () =>
            {
                UiComponent.Instance.ShowGammaScreen().CloseCallback = () => { UiComponent.Instance.ShowOptions(_closeCallback); };
            };
            _gammaButton.X = xMenu;
            _gammaButton.Y = yMenu;
            _menu.AddChildComponent(_gammaButton);

            _applyButton = new TextButton("apply-button", ninepatchDataPink,
                ninepatchDataBlue, TextManager.Instance.GetText("text.options.apply"), bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                104, _buttonHeight);

            _windowLeftArrow = new TextButton("previous-window", ninepatchDataPink,
                ninepatchDataBlue, "<", bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                15, _buttonHeight);
            _windowRightArrow = new TextButton("next-window", ninepatchDataPink,
                ninepatchDataBlue, ">", bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                15, _buttonHeight);

            _resolutionLeftArrow = new TextButton("previous-resolution", ninepatchDataPink,
                ninepatchDataBlue, "<", bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                15, _buttonHeight);
            _resolutionRightArrow = new TextButton("next-resolution", ninepatchDataPink,
                ninepatchDataBlue, ">", bitmapFontData,
                Color.White, Pink, 0, 0, 0,
                15, _buttonHeight);

            // Set title
            yMenu += TEXT_OFFSET_Y * 2;

            // The title uses the bold font and the options text in upper case, tinted blue.
            var titleLabel = new Label("title-text", bitmapBoldFontData, TextManager.Instance.GetText("button.options").ToUpperInvariant(), 0, 0);
            titleLabel.ColorSet(Blue);
            var titleIcon = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_options"), 0, 0, 0);

            xMenuPadding = 2;
            // Title box width is icon plus label plus 12 plus 6 of padding.
            var titleWidth = titleIcon.Width + titleLabel.Width + 12 + xMenuPadding * 3;
            var titleHeight = titleIcon.Height + ninepatchDataWhite.InsetTop + ninepatchDataWhite.InsetBottom;

            // The title box is placed after the last row, at the largest y the cursor reaches.
            _title = new Ninepatch("title-container", ninepatchDataWhite, 0, 0, 0, titleWidth, titleHeight, false);
            _title.X = 4;
            _title.Y = yMenu;
            _menu.AddChildComponent(_title);

            _title.AddChildComponent(titleLabel);
            _title.AddChildComponent(titleIcon);

            // Centres the label in the space to the right of the icon. Trace: icon 16 and label 50
            // give a box 84 wide; the icon area is 20, so the label X is 20 + (84 - 20 - 50) / 2 =
            // 27.
            titleWidth = titleIcon.Width + xMenuPadding * 2;
            titleLabel.X = titleWidth + (_title.Width - titleWidth - titleLabel.Width) / 2;
            titleLabel.Y = 0;
            titleIcon.X = xMenuPadding;
            titleIcon.Y = 0;

            // The panel's own top and bottom insets are added so the title is not clipped by the
            // border.
            yMenu += _title.Height + _menuNinepatchData.InsetTop + _menuNinepatchData.InsetBottom;

            // The panel height is the final cursor value, so adding or removing rows resizes it
            // without other changes.
            _menu.Height = yMenu;

            // _labels is filled here and read nowhere else.
            _labels.Add(musicLabel);
            _labels.Add(soundLabel);
            _labels.Add(controlsLabel);
            _labels.Add(langLabel);

            // Keep this order in step with the layout: Down (NextButton) walks from gamma up to
            // the back button, and Up goes the other way, wrapping at both ends.
            _buttons.Add(_gammaButton);
            _buttons.Add(_limitFlashCheckbox);
            _buttons.Add(_musicLeftArrow);
            _buttons.Add(_soundLeftArrow);
            _buttons.Add(_bindPadButton);
            _buttons.Add(_langLeftArrow);
            _buttons.Add(_closeButton);

            var legendFont = BitmapFontsManager.Instance.GetFont();

            // Gamepad legend: a select icon with its label and a back icon with its label, both
            // placed above the panel by Update.
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", legendFont, " : " + TextManager.Instance.GetText("button.select"), 0, 0);
            _gamepadTextOk.ColorSet(UiItem.LegendTextColor);
            _gamepadTextOk.SetShadow(UiItem.LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);

            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", legendFont, $"{TextManager.Instance.GetText("button.back")} : ", 0, 0);
            _gamepadTextCancel.ColorSet(UiItem.LegendTextColor);
            _gamepadTextCancel.SetShadow(UiItem.LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextCancel);

            // Legend visibility is read from HasGamepad only here, when the menu is built; a
            // gamepad connected later does not change it on this instance.
            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible = true;
                _gamepadTextOk.Visible = true;

                _gamepadButtonCancel.Visible = true;
                _gamepadTextCancel.Visible = true;
            }
            else
            {
                _gamepadButtonOk.Visible = false;
                _gamepadTextOk.Visible = false;

                _gamepadButtonCancel.Visible = false;
                _gamepadTextCancel.Visible = false;
            }

            // Hover and use sounds for the focusable controls; the right arrows are not in
            // _buttons, so they get only the use sound below.
            var soundFxUiSwitchOptions = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var soundFxUiAccept = SoundMusicComponent.Instance.GetSound("fx_ui_accept");

            foreach (var button in _buttons)
            {
                button.SoundHover = soundFxUiSwitchOptions;
                button.SoundUse = soundFxUiAccept;
            }

            // Right arrows get focus indirectly through SelectButton, so they are given only the
            // use sound.
            _resolutionRightArrow.SoundUse = soundFxUiAccept;
            _windowRightArrow.SoundUse = soundFxUiAccept;
            _musicRightArrow.SoundUse = soundFxUiAccept;
            _soundRightArrow.SoundUse = soundFxUiAccept;
            _langRightArrow.SoundUse = soundFxUiAccept;

            // The back button is already in _buttons, so these two lines set the same sounds
            // again.
            _closeButton.SoundHover = soundFxUiSwitchOptions;
            _closeButton.SoundUse = soundFxUiAccept;

            // Keyboard input goes both through the bindable InputComponent keys and the fixed
            // arrow, Enter, Space and Escape keys. Handled keys are marked consumed.
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    // A first press runs single actions; auto-repeat presses drive only the held
                    // volume arrows below.
                    if (e.AutoRepeat == false)
                    {
                        // Escape is checked on its own, so the Up/Down/select chain below is still
                        // evaluated for the same event.
                        if (e.Key == Microsoft.Xna.Framework.Input.Keys.Escape)
                        {
                            _closeButton.OnUse();
                            e.Consumed = true;
                        }

                        // Up and Down move focus with wrap-around through PreviousButton and
                        // NextButton.
                        if (InputComponent.KEY_UP.IsTriggeredFor(e)
                            || e.Key == Microsoft.Xna.Framework.Input.Keys.Up)
                        {
                            PreviousButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(e)
                                 || e.Key == Microsoft.Xna.Framework.Input.Keys.Down)
                        {
                            NextButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e)
                                 || e.Key == Microsoft.Xna.Framework.Input.Keys.Enter
                                 || e.Key == Microsoft.Xna.Framework.Input.Keys.Space)
                        {
                            // Select uses the focused control, but leaves out the volume and
                            // language left arrows so that Enter never changes a value; those rows
                            // respond only to Left and Right.
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                // The guard on index 0 or higher matters: with no focus the index
                                // is -1 and would throw when used on the list.
                                if (buttonSelected != _musicLeftArrow && buttonSelected != _soundLeftArrow && buttonSelected != _langLeftArrow)
                                {
                                    buttonSelected.OnUse();
                                }
                            }

                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_LEFT.IsTriggeredFor(e)
                                 || e.Key == Microsoft.Xna.Framework.Input.Keys.Left)
                        {
                            // On a first Left press, the language left arrow steps once with
                            // OnUse; the volume arrows wait for auto-repeat presses.
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _resolutionLeftArrow || buttonSelected == _windowLeftArrow || buttonSelected == _langLeftArrow)
                                {
                                    buttonSelected.OnUse();
                                }
                            }

                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_RIGHT.IsTriggeredFor(e)
                                 || e.Key == Microsoft.Xna.Framework.Input.Keys.Right)
                        {
                            // Right is sent to the partner of the focused left arrow, since right
                            // arrows are never in _buttons.
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _resolutionLeftArrow)
                                {
                                    _resolutionRightArrow.OnUse();
                                }
                                else if (buttonSelected == _windowLeftArrow)
                                {
                                    _windowRightArrow.OnUse();
                                }
                                else if (buttonSelected == _langLeftArrow)
                                {
                                    _langRightArrow.OnUse();
                                }
                            }

                            e.Consumed = true;
                        }
                    }
                    else
                    {
                        // While a key is held, the volume arrows get OnPressed; release calls
                        // OnReleased on the same arrow, so press and release must target the same
                        // control.
                        if (InputComponent.KEY_LEFT.IsTriggeredFor(e)
                            || e.Key == Microsoft.Xna.Framework.Input.Keys.Left)
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _musicLeftArrow || buttonSelected == _soundLeftArrow)
                                {
                                    buttonSelected.OnPressed();
                                }
                            }

                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_RIGHT.IsTriggeredFor(e)
                                 || e.Key == Microsoft.Xna.Framework.Input.Keys.Right)
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _musicLeftArrow)
                                {
                                    _musicRightArrow.OnPressed();
                                }
                                else if (buttonSelected == _soundLeftArrow)
                                {
                                    _soundRightArrow.OnPressed();
                                }
                            }

                            e.Consumed = true;
                        }
                    }
                },
                KeyReleasedAction = e =>
                {
                    // The release has no auto-repeat check, so the arrow that got OnPressed is
                    // always sent OnReleased, even after a single non-repeated press.
                    if (InputComponent.KEY_LEFT.IsTriggeredFor(e)
                        || e.Key == Microsoft.Xna.Framework.Input.Keys.Left)
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var buttonSelected = _buttons[_indexSelectedButton];
                            if (buttonSelected == _musicLeftArrow || buttonSelected == _soundLeftArrow)
                            {
                                buttonSelected.OnReleased();
                            }
                        }

                        e.Consumed = true;
                    }
                    else if (InputComponent.KEY_RIGHT.IsTriggeredFor(e)
                             || e.Key == Microsoft.Xna.Framework.Input.Keys.Right)
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var buttonSelected = _buttons[_indexSelectedButton];
                            if (buttonSelected == _musicLeftArrow)
                            {
                                _musicRightArrow.OnReleased();
                            }
                            else if (buttonSelected == _soundLeftArrow)
                            {
                                _soundRightArrow.OnReleased();
                            }
                        }

                        e.Consumed = true;
                    }
                }
            };

            // Same mapping as the keyboard handler, driven by gamepad buttons; here no event is
            // marked consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent =>
                {
                    // As with keys, a first press runs single actions and auto-repeat drives the
                    // held volume arrows.
                    if (gamepadEvent.AutoRepeat == false)
                    {
                        // The gamepad back button behaves like Escape and runs the back button's
                        // callback.
                        if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                        else if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                        {
                            PreviousButton();
                        }
                        else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            NextButton();
                        }
                        else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected != _musicLeftArrow && buttonSelected != _soundLeftArrow && buttonSelected != _langLeftArrow)
                                {
                                    buttonSelected.OnUse();
                                }
                            }
                        }
                        else if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _resolutionLeftArrow || buttonSelected == _windowLeftArrow || buttonSelected == _langLeftArrow)
                                {
                                    buttonSelected.OnUse();
                                }
                            }
                        }
                        else if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _resolutionLeftArrow)
                                {
                                    _resolutionRightArrow.OnUse();
                                }
                                else if (buttonSelected == _windowLeftArrow)
                                {
                                    _windowRightArrow.OnUse();
                                }
                                else if (buttonSelected == _langLeftArrow)
                                {
                                    _langRightArrow.OnUse();
                                }
                            }
                        }
                    }
                    else
                    {
                        if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _musicLeftArrow || buttonSelected == _soundLeftArrow)
                                {
                                    buttonSelected.OnPressed();
                                }
                            }
                        }
                        else if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_indexSelectedButton >= 0)
                            {
                                var buttonSelected = _buttons[_indexSelectedButton];
                                if (buttonSelected == _musicLeftArrow)
                                {
                                    _musicRightArrow.OnPressed();
                                }
                                else if (buttonSelected == _soundLeftArrow)
                                {
                                    _soundRightArrow.OnPressed();
                                }
                            }
                        }
                    }
                },
                ButtonReleasedAction = gamepadEvent =>
                {
                    if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var buttonSelected = _buttons[_indexSelectedButton];
                            if (buttonSelected == _musicLeftArrow || buttonSelected == _soundLeftArrow)
                            {
                                buttonSelected.OnReleased();
                            }
                        }
                    }
                    else if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
                    {
                        if (_indexSelectedButton >= 0)
                        {
                            var buttonSelected = _buttons[_indexSelectedButton];
                            if (buttonSelected == _musicLeftArrow)
                            {
                                _musicRightArrow.OnReleased();
                            }
                            else if (buttonSelected == _soundLeftArrow)
                            {
                                _soundRightArrow.OnReleased();
                            }
                        }
                    }
                }
            };

            // When the mouse first moves, keyboard or gamepad focus is cleared so only the
            // pointer's hover highlights a control; Hide resets this adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _indexSelectedButton = -1;
                SelectButton(_indexSelectedButton);
            });
        }

        /// <summary>
        /// Order matters: Update lays out against the parent size before the base class shows the
        /// menu, and SelectButton runs last so the pending focus lands on controls already shown.
        /// </summary>
        public override void Display()
        {
            // Zero elapsed time, since this call is only for layout.
            Update(0);

            base.Display();

            // Enables input here; Hide turns it off again.
            Inputable = true;

            // Values come from SettingsManager on every opening, so changes made elsewhere show
            // up.
            InitLimitFlash();

            InitMusic();

            InitSound();

            InitLang();

            // Switches the UI render effect to the CRT effect while the menu is open; Hide sets it
            // back to none.
            UiComponent.Instance.SetEffectCrt();

            // With the default -1, SelectButton(-1) resolves to null, so every control exits and
            // nothing has focus.
            SelectButton(_buttonIndexToSelectOnOpening);
            _buttonIndexToSelectOnOpening = -1;
        }

        public override TextureAtlas? TextureAtlas => UiComponent.UiAtlas;

        public Action? CloseCallback
        {
            get => _closeCallback;
            set => _closeCallback = value;
        }

        /// <summary>
        /// Runs every frame and keeps the container matched to its parent, so a resolution change
        /// recentres the panel and stretches the backdrop.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            // ParentItem must be set before Display calls this.
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            X = 0;
            Y = 0;

            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;

            // Background image and panel are centred with integer division; a 1280-wide container
            // and a 340-wide panel put the panel at x 470.
            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;
            _menu.X = (Width - _menu.Width) / 2;
            _menu.Y = (Height - _menu.Height) / 2;

            // Centres each value text in a 102-wide span starting at its left arrow's right edge;
            // a 12-wide text ends up 45 pixels past the arrow.
            _soundText.X = (72 + COMPONENT_EXTRA_WIDTH - _soundText.Width) / 2 + _soundLeftArrow.X + _soundLeftArrow.Width;
            _musicText.X = (72 + COMPONENT_EXTRA_WIDTH - _musicText.Width) / 2 + _musicLeftArrow.X + _musicLeftArrow.Width;
            _langText.X = (72 + COMPONENT_EXTRA_WIDTH - _langText.Width) / 2 + _langLeftArrow.X + _langLeftArrow.Width;

            // The legend sits above the panel, TEXT_OFFSET_Y away from its top edge, with the
            // select icon at the left edge and the back icon at the right edge.
            var yLegend = _menu.Y - _gamepadButtonOk.Height - TEXT_OFFSET_Y;
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = yLegend;

            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = yLegend + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            // The back icon's right edge lines up with the panel's right edge.
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = yLegend;

            // Back text is right-aligned against its icon, and its Y is copied from the select
            // text so both labels share a baseline.
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            // The base update runs after positions are set, so children see the new layout in this
            // same frame.
            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Any index outside 0 to Count - 1, including -1 and -2, is turned into null, which clears
        /// all focus.
        /// </summary>
        public void SelectButton(int num)
        {
            if (num >= 0 && num < _buttons.Count)
            {
                SelectButton(_buttons[num]);
            }
            else
            {
                SelectButton(null);
            }
        }

        /// <summary>
        /// Every control in _buttons is told whether it has focus or not, so the previous focus
        /// needs no separate tracking; nothing happens when the list is empty.
        /// </summary>
        public void SelectButton(Button? selectedButton)
        {
            // Arrow pairs show focus together: the matching right arrow, which is not in the list,
            // gets the same OnEnter or OnExit as its left arrow.
            if (_buttons.Count > 0)
            {
                foreach (var button in _buttons)
                {
                    if (button == selectedButton)
                    {
                        button.OnEnter();

                        if (button == _resolutionLeftArrow)
                        {
                            _resolutionRightArrow.OnEnter();
                        }
                        else if (button == _windowLeftArrow)
                        {
                            _windowRightArrow.OnEnter();
                        }
                        else if (button == _musicLeftArrow)
                        {
                            _musicRightArrow.OnEnter();
                        }
                        else if (button == _soundLeftArrow)
                        {
                            _soundRightArrow.OnEnter();
                        }
                        else if (button == _langLeftArrow)
                        {
                            _langRightArrow.OnEnter();
                        }
                    }
                    else
                    {
                        // OnExit is also called on controls that did not have focus.
                        button.OnExit();

                        if (button == _resolutionLeftArrow)
                        {
                            _resolutionRightArrow.OnExit();
                        }
                        else if (button == _windowLeftArrow)
                        {
                            _windowRightArrow.OnExit();
                        }
                        else if (button == _musicLeftArrow)
                        {
                            _musicRightArrow.OnExit();
                        }
                        else if (button == _soundLeftArrow)
                        {
                            _soundRightArrow.OnExit();
                        }
                        else if (button == _langLeftArrow)
                        {
                            _langRightArrow.OnExit();
                        }
                    }
                }

                // IndexOf returns -1 for null or an unknown control, so the stored index always
                // matches what is drawn.
                _indexSelectedButton = _buttons.IndexOf(selectedButton);
            }
        }

        /// <summary>
        /// Moves focus back one place and wraps from index 0 to the last control.
        /// </summary>
        public void PreviousButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton != 0)
                {
                    _indexSelectedButton--;
                }
                else
                {
                    _indexSelectedButton = _buttons.Count - 1;
                }

                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Moves focus forward one place and wraps from the last control to 0; from -1 (no focus)
        /// the first Down focuses index 0, the gamma button.
        /// </summary>
        public void NextButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton != _buttons.Count - 1)
                {
                    _indexSelectedButton++;
                }
                else
                {
                    _indexSelectedButton = 0;
                }

                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Sets the checkbox from the stored setting each time the menu opens; the meaning of the
        /// two bool arguments belongs to Checkbox.
        /// </summary>
        private void InitLimitFlash()
        {
            _limitFlashCheckbox.SelectedSet(SettingsManager.Instance.LimitFlash, true, false);
        }

        /// <summary>
        /// The setting is stored as the string "true" or "false".
        /// </summary>
        private void ChangeLimitFlash()
        {
            SettingsGeneral.LIMIT_FLASH.Value = _limitFlashCheckbox.Selected ? "true" : "false";
        }

        /// <summary>
        /// D2 pads to at least two digits: 5 shows as "05" and 100 as "100".
        /// </summary>
        private void InitMusic()
        {
            _musicText.Text = SettingsManager.Instance.MusicVolume.ToString("D2");
        }

        /// <summary>
        /// One step per call; held arrows call it repeatedly through Repeat. The volume applies at
        /// once as a fraction of 1 and is stored in the settings.
        /// </summary>
        private void ChangeMusic(int offsetValue)
        {
            var musicVolume = SettingsManager.Instance.MusicVolume;

            // The guard only lets a step through when it moves toward the range; the clamp then
            // keeps the result between 0 and 99, so 99 + 1 = 100 is stored as 99.
            if ((offsetValue < 0 && musicVolume > 0)
                || (offsetValue > 0 && musicVolume < 100))
            {
                musicVolume += offsetValue;
                musicVolume = MathUtils.Constraint(musicVolume, 0, 99);

                // Volume 0 to 99 maps to 0f to 0.99f as the music volume cap.
                SoundMusicComponent.Instance.MaxMusicVolume = musicVolume / 100f;

                SettingsGeneral.MUSIC_VOLUME.Value = $"{musicVolume}";

                InitMusic();
            }
        }

        private void InitSound()
        {
            _soundText.Text = SettingsManager.Instance.SoundVolume.ToString("D2");
        }

        /// <summary>
        /// Same step, guard and clamp as ChangeMusic, applied to sound effects.
        /// </summary>
        private void ChangeSound(int offsetValue)
        {
            var soundVolume = SettingsManager.Instance.SoundVolume;

            if ((offsetValue < 0 && soundVolume > 0)
                || (offsetValue > 0 && soundVolume < 100))
            {
                soundVolume += offsetValue;
                soundVolume = MathUtils.Constraint(soundVolume, 0, 99);

                SoundMusicComponent.Instance.MaxSoundVolume = soundVolume / 100f;

                SettingsGeneral.SOUND_VOLUME.Value = $"{soundVolume}";

                InitSound();
            }
        }

        /// <summary>
        /// Shows the current locale's own name with its first letter in upper case.
        /// </summary>
        private void InitLang()
        {
            var localeName = TextManager.Instance.GetText("locale.name", null, true);
            _langText.Text = StringUtil.CapitalizeFirstLetter(localeName);
        }

        /// <summary>
        /// Cycles to the previous (-1) or next (+1) available locale, wrapping at both ends. If the
        /// current locale is not in the list, the scan ends with the index equal to the list count,
        /// so +1 wraps to the first entry and -1 lands on the last entry.
        /// </summary>
        private void ChangeLang(int offsetValue)
        {
            // Set before the reload so the back button clears every component and Hide skips
            // saving while the change is pending.
            LOCALE_CHANGED = true;

            // Linear search for the current locale's position; it stays at Count when no entry
            // matches.
            var currentLocaleIndex = 0;
            foreach (var availableLocale in SettingsManager.Instance.AvailableLocales)
            {
                if (availableLocale == SettingsManager.Instance.Locale)
                {
                    break;
                }

                currentLocaleIndex++;
            }

            currentLocaleIndex += offsetValue;

            // Wraps around: with 3 locales, index -1 becomes 2 and index 3 (or 4, from a locale
            // not in the list) becomes 0. The offset must stay at -1 or +1.
            if (currentLocaleIndex < 0)
            {
                currentLocaleIndex = SettingsManager.Instance.AvailableLocales.Count - 1;
            }
            else if (currentLocaleIndex >= SettingsManager.Instance.AvailableLocales.Count)
            {
                currentLocaleIndex = 0;
            }

            // The list must not be empty, or this index lookup fails.
            var locale = SettingsManager.Instance.AvailableLocales[currentLocaleIndex];

            // InitBundles runs after the locale setting changes.
            SettingsGeneral.LOCALE.Value = locale;
            TextManager.Instance.InitBundles();

            // The right arrow is never added to _buttons: the row is selected through its left arrow.
            var selectedIndex = _buttons.IndexOf(_langLeftArrow);

            // Without a gamepad the rebuilt menu opens with no focus; with one, the language row
            // keeps focus so the player can keep cycling.
            if (GamepadManager.Instance.HasGamepad == false)
            {
                selectedIndex = -1;
            }

            // The menu is rebuilt with the given index, which ends up in
            // SetButtonIndexToSelectOnOpening for the next Display.
            UiComponent.Instance.ReloadOptions(selectedIndex);
        }

        /// <summary>
        /// Read once by the next Display and then reset to -1.
        /// </summary>
        public void SetButtonIndexToSelectOnOpening(int i)
        {
            _buttonIndexToSelectOnOpening = i;
        }

        /// <summary>
        /// Undoes what Display set up: input off, render effect back to none, and the mouse adapter
        /// reset so the next first move clears focus again.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;

            // Saving is skipped while a language change is pending.
            if (LOCALE_CHANGED == false)
            {
                SettingsManager.Instance.SaveSettings();
            }

            // The cast on the next line expects MouseListener to still be the adapter set in the
            // constructor; any other listener type would throw.
            UiComponent.Instance.SetEffectNone();

            ((InitialMoveMouseAdapter)MouseListener).Reset();

            // The base class does the actual hiding after this state has been cleaned up.
            base.Hide();
        }
    }
}
