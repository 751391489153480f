/*
 * Builds and runs an account screen that reuses the start menu's look and layout: a black fill, a
 * centred background and logo, a column of text buttons and a gamepad select legend. The
 * constructor creates log-out, manage, delete and back buttons, lists the manage button for
 * navigation only for two source ids, and installs key, gamepad and mouse listeners that share one
 * selection index over _buttons. Display calls ListGamepads, shows or hides the legend to match,
 * lays everything out through Update(0) and preselects the first button when a gamepad is present.
 * Each of the three account actions first runs the back button's callback, returning to the start
 * menu, and then calls into CogMenu.
 */
using game.font;
using game.graphics;
using game.input;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Linq;
using game.logger;
using Android.Content;
using bento.Views;
using Microsoft.Maui.ApplicationModel;


namespace game.ui
{
    /// <summary>
    /// Account menu reached from the start menu's Zenmevo button. It offers log out,
    /// subscription management (only on some sources), account deletion and back, and it navigates
    /// the same way the start menu does.
    /// </summary>
    public class ZenmevoMenu : UiItem
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ZenmevoMenu));
        
        /// <summary>
        /// Same z, width and spacing constants as the start menu; with the same layout code, both
        /// screens place their columns alike.
        /// </summary>
        private static readonly int DefaultZ = 1;
        private static readonly int ButtonWidth = 160;
        private static readonly int ButtonSeparate = 2;

        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly Image _logoImage;
        private readonly TextButton _logoutButton;
        /// <summary>
        /// Always built and given a callback, but listed in _buttons only for some sources; the
        /// other three buttons are always listed.
        /// </summary>
        private readonly TextButton _manageButton;
        private readonly TextButton _deleteButton;
        private readonly TextButton _backButton;

        private int _buttonHeight = 18;
        private int _buttonWidth = ButtonWidth;
        
        /// <summary>
        /// Navigation and layout order: logout, manage when listed, delete, back. Nothing changes
        /// this list after construction.
        /// </summary>
        private readonly List<TextButton> _buttons = new List<TextButton>(6);

        private int _indexSelectedButton = -1;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        
        private readonly int _gamepadTimeCheck = 1000;
        private int _gamepadTimeCheckElapsed = 0;

        public ZenmevoMenu() : base("cr-menu-container", 0, 0, DefaultZ)
        {
            Visible = false;

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"),
                0, 0, DefaultZ);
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
            // Same height rule as the start menu: the font's UiHeight plus the pink ninepatch's
            // top and bottom insets.
            _buttonHeight = buttonBitmapFontData.UiHeight + buttonNinepatchBgData.InsetTop +
                            buttonNinepatchBgData.InsetBottom;

            _buttonWidth = ButtonWidth;
            // Width fits the widest of the four texts, the manage text included even when that
            // button is not listed: a widest text of 70 gives 80, one of 95 gives 107.
            var textMaxWidth = new[]
            {
                "button.cr.logout", "button.cr.manage", "button.cr.delete", "button.back"
            }.Select(text => new Label("", buttonBitmapFontData, TextManager.Instance.GetText(text), 0, 0))
                .Select(label => label.Width).Max();
            _buttonWidth = textMaxWidth < 80 ? 80 : textMaxWidth + 12;

            _logoutButton = new TextButton("logout",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.cr.logout"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_logoutButton);
            // Each account button routes to a private method that first leaves this menu through
            // the back callback.
            _logoutButton.Callback = () => { Logout(); };

            _manageButton = new TextButton("manage",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.cr.manage"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            // Only for these two source ids does the manage button join _buttons. Otherwise it is
            // never added as a child, gets no sounds, is not laid out and cannot be reached by
            // navigation, though its callback is still set below.
            if (bento.Controller.Instance.SourceId == PeltaNor.SourceIds.googlePlay || PeltaNor.SourceIds.debug == bento.Controller.Instance.SourceId)
            {
                _buttons.Add(_manageButton);
            }

            _manageButton.Callback = () => { Manage(); };
            
            _deleteButton = new TextButton("delete",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.cr.delete"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_deleteButton);
            _deleteButton.Callback = () => { Delete(); };
            
            _backButton = new TextButton("back",
                buttonNinepatchBgData, buttonNinepatchBorderData, buttonNinepatchBorderData,
                Color.White, Color.White, Color.White,
                TextManager.Instance.GetText("button.back"),
                buttonBitmapFontData, Color.White, Color.White,
                Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
            _buttons.Add(_backButton);
            // Back reopens the start menu; Escape does the same directly, and Logout, Manage and
            // Delete call this callback.
            _backButton.Callback = () => { UiComponent.Instance.ShowStartMenu(); };

            var soundSwitch = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            // Only listed buttons become children and get the hover and use sounds.
            foreach (var button in _buttons)
            {
                AddChildComponent(button);
                button.SoundHover = soundSwitch;
                button.SoundUse = soundUse;
            }
            
            var legendFont = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image",
                TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonOk);

            _gamepadTextOk = new Label("legend_ok_text", legendFont,
                " : " + TextManager.Instance.GetText("button.select"), 0, 0,
                0);
            _gamepadTextOk.ColorSet(LegendTextColor, false);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);

            // The legend is shown only when a gamepad is known at build time. Display shows or
            // hides it again from the refreshed gamepad list.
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
            

            // Same key handling as the start menu, plus Escape, which goes back to the start menu
            // whatever is selected.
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
                            // With nothing selected the press does nothing but is still consumed.
                            if (_indexSelectedButton >= 0)
                            {
                                var selectedButton = _buttons[_indexSelectedButton];
                                selectedButton.OnUse();
                            }

                            e.Consumed = true;
                        }
                        else if (e.Key == Keys.Escape)
                        {
                            UiComponent.Instance.ShowStartMenu();
                            e.Consumed = true;
                        }
                    }
                }
            };
            
            // Gamepad events mirror the keys but are never marked consumed.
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

            // Moving the mouse clears any keyboard or gamepad highlight by selecting -1; Hide
            // resets this adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _indexSelectedButton = -1;
                SelectButton(_indexSelectedButton);
            });
        }

        /// <summary>
        /// Unlike the start menu, this hides the legend again when no gamepad is found, and without
        /// a gamepad it leaves the selection as it is.
        /// </summary>
        public override void Display()
        {
            GamepadManager.Instance.ListGamepads(true);
            
            foreach (var button in _buttons)
            {
                // Every listed button is displayed and re-enabled for input on each opening.
                button.Display();
                button.Inputable = true;
            }
            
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

            // Layout runs before base.Display so children already have their positions when shown.
            Update(0);

            base.Display();

            Inputable = true;

            if (GamepadManager.Instance.HasGamepad)
            {
                // The first listed button, logout, is preselected; Silent is set only around this
                // one call and cleared right after.
                _indexSelectedButton = 0;
                _buttons[_indexSelectedButton].Silent = true;
                SelectButton(_indexSelectedButton);
                _buttons[_indexSelectedButton].Silent = false;
            }

            // The effect set here stays until Hide calls SetEffectNone.
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Same layout as the start menu without the version and user labels and without gamepad
        /// polling, recomputed from the parent's size on every call.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            Width = ParentItem.Width;
            Height = ParentItem.Height;

            X = 0;
            Y = 0;

            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;

            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

            _logoImage.X = _backgroundImage.X + 120;
            _logoImage.Y = _backgroundImage.Y + 126;

            // The back button is always last, so it sets x; it shares its width with every other
            // button.
            var lastButton = _buttons[_buttons.Count - 1];

            // With logo X 150, logo width 120 and button width 100, x is 150 + 60 - 50 + 20 = 180;
            // on a 400-wide screen 180 + 100 = 280 stays under 398, so x is kept.
            var x = _logoImage.X + _logoImage.Width / 2 - lastButton.Width / 2 + 20;
            if (x + lastButton.Width >= Width - ButtonSeparate)
            {
                x = Width - ButtonSeparate - lastButton.Width;
            }

            // From logo Y 200 with height 18, three buttons get Y 200, 180 and 160; when manage is
            // listed, a fourth gets 140.
            var y = _logoImage.Y;
            foreach (var button in _buttons)
            {
                button.X = x;
                button.Y = y;
                y -= _buttonHeight + ButtonSeparate;
            }

            // The legend image is bottom-aligned 3 below the back button's Y, with its text beside
            // it, vertically centred.
            y = lastButton.Y - 3;
            _gamepadButtonOk.X = x;
            _gamepadButtonOk.Y = y - _gamepadButtonOk.Height;
            _gamepadTextOk.X = x + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = _gamepadButtonOk.Y + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

            base.Update(elapsedMilliseconds);
        }

        public void SelectButton(int num)
        {
            // Any index outside the list, such as -1, clears the selection by passing null.
            if (num >= 0 && num < _buttons.Count)
                SelectButton(_buttons[num]);
            else
                SelectButton(null);
        }

        /// <summary>
        /// Calls OnEnter on the match and OnExit on the rest, then stores the index, which is -1
        /// for null; a non-TextButton argument makes the cast throw.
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
        /// Wraps from index 0 to the last button: index 2 with three listed, index 3 with four.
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
        /// Wraps from the last index back to 0.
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
        /// Same teardown as the start menu; MouseListener must still be the InitialMoveMouseAdapter
        /// set in the constructor for the cast to succeed.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();

            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
        
        /// <summary>
        /// Returns to the start menu first. It then starts bento.MainActivity, using the game
        /// activity as the intent's context, with ReorderToFront, which brings an already running
        /// instance of that activity forward instead of stacking a new one. Only after that does it
        /// call CogMenu.LogOut.
        /// </summary>
        private void Logout()
        {
            _backButton.Callback();

            var intent = new Intent(AndroidGameActivity.INSTANCE, typeof(bento.MainActivity));
            intent.AddFlags(ActivityFlags.ReorderToFront);

            // The intent is built against AndroidGameActivity.INSTANCE but started from
            // Platform.CurrentActivity.
            Platform.CurrentActivity.StartActivity(intent);
            CogMenu.LogOut();
        }
        
        /// <summary>
        /// Returns to the start menu before handing off to CogMenu.ManageSubscription.
        /// </summary>
        private void Manage()
        {
            _backButton.Callback();
            CogMenu.ManageSubscription();
        }

        /// <summary>
        /// Returns to the start menu before handing off to CogMenu.DeleteAccount.
        /// </summary>
        private void Delete()
        {
            _backButton.Callback();
            CogMenu.DeleteAccount();
        }
    }
}
