/*
 * Builds and runs the title screen: a full-screen black fill, a centred background and logo, a
 * column of text buttons, a gamepad select legend, and right-aligned version and user labels. The
 * constructor creates the children, wires each button's callback to a UiComponent transition, and
 * installs key, gamepad and mouse listeners. All three listeners move one shared selection index
 * over the _buttons list. Display calls ListGamepads, adds or removes the continue button
 * according to the save record count, lays everything out through Update(0) and preselects the
 * first button only when a gamepad is present. Update repositions every child from the parent's
 * size on each call and, while no gamepad is known, rescans for one about once a second; Hide
 * turns input off, clears the screen effect and resets the mouse adapter.
 */
using System;
using game.font;
using game.graphics;
using game.input;
using game.ninepatch;
using game.persistence;
using game.screen;
using game.sound;
using game.story;
using game.text;
using game.texture;
using game.timer;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
using game.logger;
using Microsoft.Maui.ApplicationModel;
using Platform = Microsoft.Maui.ApplicationModel.Platform;


namespace game.ui
{
    /// <summary>
    /// Title menu: continue (only when saves exist), new game, options, extras and the Zenmevo
    /// account button, driven by keyboard, gamepad or mouse.
    /// </summary>
    public class StartMenu : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StartMenu));

        /// <summary>
        /// Z order given to the container and to its black fill, background and logo images; the
        /// legend image and text are created with 0 instead.
        /// </summary>
        private static readonly int DefaultZ = 1;

        /// <summary>
        /// Stays null until AddZenmevoButton runs; the constructor calls it, so after construction
        /// this is the button at the end of _buttons.
        /// </summary>
        private TextButton? _crButton;
        
        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly Image _logoImage;
        private readonly TextButton _newButton;
        private readonly TextButton _continueButton;
        private readonly TextButton _optionsButton;
        private readonly TextButton _extrasButton;
        private readonly TextButton _exitButton;

        /// <summary>
        /// The constructor overwrites this with the font's UiHeight plus the pink ninepatch's top
        /// and bottom insets; Update also uses it as the vertical step between buttons.
        /// </summary>
        private int _buttonHeight = 18;
        private static readonly int ButtonWidth = 160;

        /// <summary>
        /// Starts at ButtonWidth, but the constructor replaces it with a width fitted to the
        /// measured label texts, and every button is built with that value.
        /// </summary>
        private int _buttonWidth = ButtonWidth;
        private static readonly int ButtonSeparate = 2;

        /// <summary>
        /// Defines navigation order, layout order and what the selection index points at. Display
        /// may remove or re-insert the continue button at index 0, so the other buttons' indices
        /// shift by one between openings.
        /// </summary>
        private readonly List<TextButton> _buttons = new List<TextButton>(6);

        /// <summary>
        /// Index into _buttons of the highlighted button, or -1 for none; keys and gamepad move it,
        /// the mouse adapter's callback resets it to -1, and Interact or Select act on it only when
        /// it is 0 or more.
        /// </summary>
        private int _indexSelectedButton = -1;
        
        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;

        private readonly Label _userLabel;
        private readonly Label _versionLabel;
        /// <summary>
        /// Milliseconds between the gamepad rescans that Update performs while no gamepad is
        /// present; _gamepadTimeCheckElapsed accumulates frame time toward it.
        /// </summary>
        private readonly int _gamepadTimeCheck = 1000;
        private int _gamepadTimeCheckElapsed;

        /// <summary>
        /// Creates the account button with the same ninepatches, font, colours and size as the
        /// other buttons and appends it to _buttons. It reads _buttonWidth and _buttonHeight, so it
        /// must run after the constructor computes them. It neither adds the button as a child nor
        /// sets its sounds, because the constructor's loop over _buttons does both.
        /// </summary>
        public void AddZenmevoButton()
        {
            var buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
            var buttonNinepatchBgData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var buttonNinepatchBorderData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            
            _crButton = new TextButton("cr",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.cr.zenmevo"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_crButton);
            // Using the button hands a newly built ZenmevoMenu to UiComponent as the next
            // component.
            _crButton.Callback = () => { UiComponent.Instance.SetNextComponent(new ZenmevoMenu()); };
        }

        /// <summary>
        /// Builds every child and listener up front; nothing shows until Display runs, which is why
        /// Visible starts false.
        /// </summary>
        public StartMenu() : base("start-menu-container", 0, 0, DefaultZ)
        {
            Visible = false;

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"),
                0, 0, DefaultZ);
            // The white box texture tinted black is the full-screen fill; Update stretches it to
            // the container's size on every call.
            _blackBackgroundImage.ColorSet(Color.Black, false);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background"),
                0, 0, DefaultZ, 0.55f);
            AddChildComponent(_backgroundImage);

            _logoImage = new Image("logo", TextureManager.Instance.GetTexture("ui_logo_start_en"),
                0, 0, DefaultZ, 0.55f);
            AddChildComponent(_logoImage);

            var buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
            var buttonNinepatchBgData = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var buttonNinepatchBorderData = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            // Button height is text height plus the background ninepatch's vertical insets: a
            // UiHeight of 10 with insets of 4 and 4 gives 18.
            _buttonHeight = buttonBitmapFontData.UiHeight + buttonNinepatchBgData.InsetTop +
                            buttonNinepatchBgData.InsetBottom;

            _buttonWidth = ButtonWidth;
            // Measures each of these five texts by building a Label in the button font and taking
            // the largest Width; the account button's text key is not part of this set.
            var textMaxWidth = new[]
            {
                "button.continue", "button.new", "button.options", "button.extras", "button.exit"
            }.Select(text => new Label("", buttonBitmapFontData, TextManager.Instance.GetText(text), 0, 0))
                .Select(label => label.Width).Max();
            // Widths under 80 are raised to 80, otherwise 12 is added: a widest text of 70 gives
            // 80, one of 90 gives 102.
            _buttonWidth = textMaxWidth < 80 ? 80 : textMaxWidth + 12;

            _continueButton = new TextButton("continue",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.continue"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_continueButton);
            _continueButton.Callback = () =>
            {
                // The callback passed along reopens the start menu when the load menu is left.
                UiComponent.Instance.ShowLoadMenu(true, () => { UiComponent.Instance.ShowStartMenu(); });
            };

            _newButton = new TextButton("new",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.new"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_newButton);
            _newButton.Callback = () =>
            {
                // The story list is read when the button is used, and both branches start its
                // first entry, so at least one story must exist or the indexing fails.
                var stories = StoryManager.Instance.Stories;
                // With music on, the start is staged: a longer fade, the new-game music played
                // once, then the save warning screen; with music off the story starts 250 ms after
                // the hide.
                if (SoundMusicComponent.Instance.PlayMusic)
                {
                    // FadeTimer is static and shared by later transitions, so the timed callback
                    // below puts it back to FadeTimerDefault.
                    UiComponent.FadeTimer = Game.Debug ? 500 : 9000;
                    // Each button and both legend parts are hidden directly before the component
                    // itself is hidden; Display re-displays the buttons on the next opening.
                    foreach (var button in _buttons)
                        button.Hide();
                    _gamepadButtonOk.Hide();
                    _gamepadTextOk.Hide();

                    UiComponent.Instance.HideCurrentComponent();
                    
                    var music1Play = new MusicPlay();
                    music1Play.Music =
                        SoundMusicComponent.Instance.GetMusic("New Game Start");
                    music1Play.Channel =
                        SoundMusicComponent.CHANNEL_MUSIC_1;
                    music1Play.Loop = false;
                    music1Play.Volume = 1f;
                    music1Play.Paused = false;
                    SoundMusicComponent.Instance.Play(music1Play, 0, null);

                    // A 0 ms delay hands the rest to the timer component instead of running it
                    // inline. There the fade length is restored and the save warning is shown.
                    // Only closing that warning starts the first story and freezes the game in
                    // cutscene mode.
                    TimerComponent.Instance.AddTimedCallback(0,
                        () =>
                        {
                            UiComponent.FadeTimer = UiComponent.FadeTimerDefault;
                            UiComponent.Instance.ShowWarningSaveScreen().CloseCallback = () =>
                            {
                                StoryManager.Instance.StartStory(stories[0]);
                                UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
                            };
                        });
                }
                else
                {
                    UiComponent.Instance.HideCurrentComponent();
                    // Without music the component is still hidden first, and the story starts
                    // through the timer 250 ms later.
                    TimerComponent.Instance.AddTimedCallback(250, () => { StoryManager.Instance.StartStory(stories[0]); });
                }
            };

            _optionsButton = new TextButton("options",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.options"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_optionsButton);
            _optionsButton.Callback = () =>
            {
                // The options screen comes back here through this callback, which reopens the
                // start menu.
                UiComponent.Instance.ShowOptions(() =>
                {
                    UiComponent.Instance.ShowStartMenu();
                });
            };
            
            _extrasButton = new TextButton("extras",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.extras"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_extrasButton);
            _extrasButton.Callback = () =>
            {
                UiComponent.Instance.ShowExtrasMenu();
            };
            
            // Must run before the loop below so the account button becomes a child and receives
            // the same hover and use sounds.
            AddZenmevoButton();

            var soundSwitch = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            // Every button in the list at this point, continue included, becomes a child and gets
            // the switch sound on hover and the accept sound on use. Display later changes only
            // list membership and visibility, not these settings.
            foreach (var button in _buttons)
            {
                AddChildComponent(button);
                button.SoundHover = soundSwitch;
                button.SoundUse = soundUse;
            }

            var legendFont = BitmapFontsManager.Instance.GetFont();
            // The legend pairs the texture named by the select binding's TextureLegendName with "
            // : " and the localised select text; Update positions both relative to the last
            // button.
            _gamepadButtonOk = new Image("legend_ok_image",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonOk);

            _gamepadTextOk = new Label("legend_ok_text", legendFont,
                " : " + TextManager.Instance.GetText("button.select"), 0, 0,
                0);
            _gamepadTextOk.ColorSet(LegendTextColor, false);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);

            // This reflects only the gamepad state at construction; Display turns the legend on
            // again whenever a gamepad is present at opening.
            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible = true;
                _gamepadTextOk.Visible = true;
            }
            else
            {
                _gamepadButtonOk.Visible = false;
                _gamepadTextOk.Visible = false;
            }
            

            // Starts with empty text; Update right-aligns it with the version label and places it
            // directly below, offset by that label's real text height.
            _userLabel = new Label("user_tag_text", buttonBitmapFontData, "", 0, 0);
            _userLabel.SetAlignRight();
            _userLabel.ColorSet(Color.White, false);
            _userLabel.SetShadow(TransparentDark, 1, 0);
            _userLabel.Update(0);
            AddChildComponent(_userLabel);

            _versionLabel = new Label("version_text", buttonBitmapFontData, string.Format("v:{0}", VersionUtil.Version), 0, 0);
            _versionLabel.SetAlignRight();
            _versionLabel.ColorSet(Color.White, false);
            _versionLabel.SetShadow(TransparentDark, 1, 0);
            _versionLabel.Update(0);
            AddChildComponent(_versionLabel);

            // Presses are matched against the configurable bindings and also against the fixed
            // arrow, Enter and Space keys. Auto-repeat is ignored, so holding a key moves only one
            // step, and each handled press is marked consumed.
            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e =>
                {
                    if (!e.AutoRepeat)
                    {
                        if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                        {
                            PreviousButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                        {
                            NextButton();
                            e.Consumed = true;
                        }
                        else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter ||
                                 e.Key == Keys.Space)
                        {
                            // With nothing selected (-1) the press does nothing but is still
                            // consumed.
                            if (_indexSelectedButton >= 0)
                            {
                                var selectedButton = _buttons[_indexSelectedButton];
                                selectedButton.OnUse();
                            }

                            e.Consumed = true;
                        }
                    }
                }
            };
            
            // Mirrors the key handling for gamepad bindings, also ignoring auto-repeat, but it
            // never marks events consumed.
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent =>
                {
                    if (!gamepadEvent.AutoRepeat)
                    {
                        if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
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
                                var selectedButton = _buttons[_indexSelectedButton];
                                selectedButton.OnUse();
                            }
                        }
                    }
                }
            };

            // The callback given to InitialMoveMouseAdapter drops any keyboard or gamepad
            // highlight by selecting -1, which calls OnExit on every listed button; Hide resets
            // this adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _indexSelectedButton = -1;
                SelectButton(_indexSelectedButton);
            });
        }

        public override void Display()
        {
            GamepadManager.Instance.ListGamepads(true);
            
            // Buttons are displayed and made inputable again on each opening, since the new-game
            // path hides them one by one.
            foreach (var button in _buttons)
            {
                button.Display();
                button.Inputable = true;
            }
            
            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible = true;
                _gamepadTextOk.Visible = true;
            }

            // The continue button stays in _buttons only while at least one save record exists,
            // and removing it lets Update lay out one button fewer. Re-inserting at 0 puts it back
            // at the top of the order, and the Contains check keeps it from being added twice on a
            // later opening.
            if (PersistenceManager.Instance.GetRecordCount() == 0)
            {
                _buttons.Remove(_continueButton);
                _continueButton.Visible = false;
            }
            else if (!_buttons.Contains(_continueButton))
            {
                _buttons.Insert(0, _continueButton);
                _continueButton.Visible = true;
            }

            // Layout runs before base.Display so children already have their positions when shown;
            // passing 0 adds nothing to the gamepad poll timer.
            Update(0);

            base.Display();

            Inputable = true;

            // With a gamepad the first entry is preselected. Silent is set only around this one
            // call and cleared right after, so later selections behave as usual.
            if (GamepadManager.Instance.HasGamepad)
            {
                _indexSelectedButton = 0;
                _buttons[_indexSelectedButton].Silent = true;
                SelectButton(_indexSelectedButton);
                _buttons[_indexSelectedButton].Silent = false;
            }
            else
            {
                // Nothing shows selected, so nothing is: the next Down starts from the first entry.
                SelectButton(-1);
            }

            // The effect set here stays until Hide calls SetEffectNone.
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Recomputes the whole layout from the parent's size on every call, so no positions are
        /// cached between frames. ParentItem must therefore be set before the first call.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            // While no gamepad is known, elapsed time is summed, and a rescan runs each time the
            // sum passes 1000 ms, after which it restarts at 0. With 16 ms frames the scan comes
            // on the 63rd frame, at 1008 ms.
            if (!GamepadManager.Instance.HasGamepad)
            {
                _gamepadTimeCheckElapsed += elapsedMilliseconds;
                if (_gamepadTimeCheckElapsed > _gamepadTimeCheck)
                {
                    _gamepadTimeCheckElapsed = 0;
                    GamepadManager.Instance.ListGamepads(false);
                }
            }

            Width = ParentItem.Width;
            Height = ParentItem.Height;

            X = 0;
            Y = 0;

            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;

            // Centres the background in the container: a 400-wide screen and a 300-wide image give
            // X 50.
            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            // The logo sits at a fixed offset of 120, 126 from the background's corner, and the
            // button column is anchored to the logo.
            _logoImage.X = _backgroundImage.X + 120;
            _logoImage.Y = _backgroundImage.Y + 126;

            // The version label hangs 16 pixels inside the background's right edge, or inside the
            // screen edge when the background is wider: with width 400 and background right at
            // 360, labelRight is 344; with background right at 390, labelRight is 384.
            var backgroundRight = _backgroundImage.X + _backgroundImage.Width;
            var labelRight = (backgroundRight < (Width - 16) ? backgroundRight : Width) - 16;
            _versionLabel.X = labelRight - _versionLabel.Width;
            // The version label's Y follows the background's Y but never goes below 16.
            var labelY = _backgroundImage.Y;
            if (labelY < 16) labelY = 16;
            _versionLabel.Y = labelY;
            _userLabel.X = labelRight - _userLabel.Width;
            _userLabel.Y = _versionLabel.Y + _versionLabel.GetRealTextHeight();

            // The column is aligned by the last button; all buttons share one width, so the x
            // computed from it fits every button. The list always holds at least four buttons, so
            // this index is valid.
            var lastButton = _buttons[_buttons.Count - 1];

            // Centres the column on the logo, shifted 20 right, then pulls it in if it would reach
            // within ButtonSeparate of the right edge. With logo X 200, logo width 100 and button
            // width 102, x is 219; on a 300-wide screen 219 + 102 = 321 ≥ 298, so x becomes 196.
            var x = _logoImage.X + _logoImage.Width / 2 - lastButton.Width / 2 + 20;
            if (x + lastButton.Width >= Width - ButtonSeparate)
            {
                x = Width - ButtonSeparate - lastButton.Width;
            }

            // The first button takes the logo's Y, and each following one is placed _buttonHeight
            // + ButtonSeparate lower in Y: with height 18 and logo Y 200, five buttons get Y 200,
            // 180, 160, 140 and 120.
            var y = _logoImage.Y;
            foreach (var button in _buttons)
            {
                button.X = x;
                button.Y = y;
                y -= _buttonHeight + ButtonSeparate;
            }

            // The legend image is bottom-aligned 3 below the last button's Y: a last button at 120
            // and an image 10 high put the image at Y 107.
            y = lastButton.Y - 3;
            _gamepadButtonOk.X = x;
            _gamepadButtonOk.Y = y - _gamepadButtonOk.Height;
            _gamepadTextOk.X = x + _gamepadButtonOk.Width;
            // The text sits right of the image, vertically centred on it by half the height
            // difference.
            _gamepadTextOk.Y = _gamepadButtonOk.Y + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Any index outside 0 to Count - 1, such as -1, clears the selection by passing null.
        /// </summary>
        public void SelectButton(int num)
        {
            if (num >= 0 && num < _buttons.Count)
                SelectButton(_buttons[num]);
            else
                SelectButton(null);
        }

        /// <summary>
        /// Calls OnEnter on the matching button and OnExit on every other one, then stores its
        /// index. IndexOf yields -1 for null or for a button not in the list. A Button that is not
        /// a TextButton makes the cast throw, and with an empty list nothing changes, not even the
        /// index.
        /// </summary>
        public void SelectButton(Button selectedButton)
        {
            if (_buttons.Count > 0)
            {
                foreach (var button in _buttons)
                {
                    if (button == selectedButton)
                    {
                        button.OnEnter();
                    }
                    else
                    {
                        button.OnExit();
                    }
                }

                _indexSelectedButton = _buttons.IndexOf((TextButton)selectedButton);
            }
        }

        /// <summary>
        /// Steps back with wrap-around: from index 0 it goes to the last button, index 4 when five
        /// are listed.
        /// </summary>
        public void PreviousButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton == 0)
                    _indexSelectedButton = _buttons.Count - 1;
                else
                    _indexSelectedButton--;
                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Steps forward with wrap-around: from the last index it returns to 0.
        /// </summary>
        public void NextButton()
        {
            if (_buttons.Count > 0)
            {
                if (_indexSelectedButton == _buttons.Count - 1)
                    _indexSelectedButton = 0;
                else
                    _indexSelectedButton++;
                SelectButton(_indexSelectedButton);
            }
        }

        /// <summary>
        /// Undoes what Display set: input off, screen effect cleared, mouse adapter reset, then the
        /// base hide. MouseListener must still be the InitialMoveMouseAdapter set in the
        /// constructor, or the cast throws.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();

            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
