/*
 * Builds and runs the in-game pause menu: a ninepatch panel holding a stack of text buttons, a
 * title box, a gamepad legend and a memory-report label. The constructor lays everything out once
 * and wires keyboard, gamepad, mouse and touch listeners. Those listeners all funnel into
 * PreviousButton, NextButton and SelectButton, or into a button's OnUse, whose callbacks hand
 * control to UiComponent. Display resets per-opening state and reads Android memory info before
 * showing. Update re-centres the panel on its parent each frame and polls for gamepads while none
 * is present. Hide disables input. The listeners and selection methods share _indexSelectedButton,
 * where -1 means no button is highlighted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using game.component;
using game.font;
using game.input;
using game.logger;
using game.manager;
using game.ninepatch;
using game.persistence;
using game.sound;
using game.text;
using game.texture;
using game.timer;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
 

namespace game.ui
{
    public class InGameMenu : UiItem
    {
        private readonly Ninepatch _menu;
        private readonly NinepatchData _menuNinepatchData;
        private readonly TextButton _resumeButton;
        private readonly TextButton _loadButton;
        private readonly TextButton _inventoryButton;
        private readonly TextButton _optionsButton;
        private readonly TextButton _achievementsButton;
        private readonly TextButton _switchUserButton;
        private readonly TextButton _startMenuButton;
        private readonly TextButton _exitButton;
        /// <summary>
        /// Buttons in navigation order; index 0 is the resume button. Only buttons in this list
        /// take part in keyboard and gamepad selection and receive sounds.
        /// </summary>
        private readonly List<TextButton> _buttons;
        /// <summary>
        /// Position in _buttons of the highlighted button, or -1 for none; PreviousButton and
        /// NextButton wrap around it.
        /// </summary>
        private int _indexSelectedButton = -1;
        private readonly int _buttonHeight;
        private readonly int _buttonWidth;

        private readonly Ninepatch _title;
        /// <summary>
        /// Easter-egg counter for the title: -1 means locked, as set by Display. A hold on the
        /// title resets it to 0, after which double taps count up toward the debug switch.
        /// </summary>
        private int _titleDoubleTapCount;

        private readonly TextButton _closeButton;

        private readonly Label _bottomInfo;

        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;

        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;

        private ulong _timeDisplayed;
        private readonly ulong _timeInput = 100;

        private static readonly Logger Logger = LogManager.GetLogger((typeof(InGameMenu)));

        /// <summary>
        /// The 1000x1000 size is only initial; Update resizes the container to its parent every
        /// frame.
        /// </summary>
        public InGameMenu() : base("ingame-menu-container", 0, 0, DEFAULT_Z, 1000, 1000, 1, false)
        {
            {
                // The menu starts hidden and is shown through Display.
                Visible = false;

                // ninepatch
                NinepatchData bordeTitle = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
                NinepatchData bordeButtonNormal = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
                NinepatchData bordeButtonSelected = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

                // font
                BitmapFontData buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
                BitmapFontData titleBitmapFontData = BitmapFontsManager.Instance.GetBoldFont();

                // button size
                _buttonHeight = buttonBitmapFontData.UiHeight + bordeButtonNormal.InsetBottom + bordeButtonNormal.InsetTop;
                // This value is replaced two lines below by the measured text width.
                _buttonWidth = BUTTON_WIDTH;
                // max button width autosized by text width
                int maxButtonWidth = (new[] {"button.resume", "button.load", "button.inventory", "button.options", "achievements.title", "button.startMenu.quit", "button.exit"}
                    .Select(texte => new Label("temp", buttonBitmapFontData, TextManager.Instance.GetText(texte), 0, 0))
                    .Select(label => label.Width).Max());
                // Width is the widest of the seven localized labels plus 40 pixels. For example, a
                // widest label of 150 gives 190, so every button shares one width.
                _buttonWidth = maxButtonWidth + 40;
                int closeButtonBorder = 2;

                // buttons
                _buttons = new List<TextButton>(7);
                // - resume button
                _resumeButton = new TextButton("resume", bordeButtonNormal, bordeButtonSelected,
                    TextManager.Instance.GetText("button.resume"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
                _buttons.Add(_resumeButton);
                // Each callback that opens another screen passes a return action that reopens this
                // menu when that screen closes.
                _resumeButton.Callback = () => UiComponent.Instance.HideCurrentComponent();
                _loadButton = new TextButton("load", bordeButtonNormal, bordeButtonSelected,
                    TextManager.Instance.GetText("button.load"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
                _buttons.Add(_loadButton);
                _loadButton.Callback = () => UiComponent.Instance.ShowLoadMenu(false, () => UiComponent.Instance.ShowInGameMenu());
                _inventoryButton = new TextButton("inventory", bordeButtonNormal, bordeButtonSelected,
                    TextManager.Instance.GetText("button.inventory"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
                _buttons.Add(_inventoryButton);
                _inventoryButton.Callback = () => UiComponent.Instance.ShowInventory(() => UiComponent.Instance.ShowInGameMenu());
                _optionsButton = new TextButton("options", bordeButtonNormal, bordeButtonSelected,
                    TextManager.Instance.GetText("button.options"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
                _buttons.Add(_optionsButton);
                _optionsButton.Callback = () => UiComponent.Instance.ShowOptions(() => UiComponent.Instance.ShowInGameMenu());
                _achievementsButton = new TextButton("ach", bordeButtonNormal, bordeButtonSelected,
                    TextManager.Instance.GetText("achievements.title"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
                // The achievements button joins the list only when the achievement screen is
                // enabled. Otherwise it is neither placed nor navigable, and it gets no sounds,
                // though its callback is still set.
                if (AchievementManager.Instance.DisplayScreen())
                {
                    _buttons.Add(_achievementsButton);
                }
                _achievementsButton.Callback = () => UiComponent.Instance.ShowAchievementScreen(() => UiComponent.Instance.ShowInGameMenu());
                _startMenuButton = new TextButton("start", bordeButtonNormal, bordeButtonSelected,
                    TextManager.Instance.GetText("button.startMenu.quit"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
                _buttons.Add(_startMenuButton);
                _startMenuButton.Callback = () => UiComponent.Instance.QuitGame();

                // - close button
                string title = "<   " +TextManager.Instance.GetText("button.back");
                // Throwaway label used only to measure the back text, so the close button fits it
                // plus a small border.
                Label temp = new Label("dummy", buttonBitmapFontData, title, 0, 0);
                _closeButton = new TextButton("back", bordeButtonNormal, bordeButtonSelected,
                    title, buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, Blue, 0, 0, 0,
                    temp.Width + closeButtonBorder*4,
                    buttonBitmapFontData.UiHeight + bordeButtonNormal.InsetBottom + bordeButtonNormal.InsetTop
                );
                _closeButton.Callback = () => UiComponent.Instance.HideCurrentComponent();

                _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
                // Leaves 40 pixels on each side of the buttons, because buttonX below works out to
                // (menuWidth - _buttonWidth) / 2 = 40.
                int menuWidth = _buttonWidth + 80;
                // Reserves two extra rows beyond the buttons for the title area. For example, 6
                // buttons of height 30 give (6 + 2) * (30 + 4) = 272.
                int menuHeight = (_buttons.Count + 2) * (_buttonHeight + BUTTON_SEPARATE);

                _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DEFAULT_Z, menuWidth, menuHeight);
                AddChildComponent(_menu);
                

                int buttonX = (menuWidth - _buttonWidth) / 2;
                int y = BUTTON_SEPARATE;

                // - buttons placement
                for (int i = _buttons.Count - 1; i >= 0; i--)
                {
                    TextButton button = _buttons[i];
                    button.X = buttonX;
                    button.Y = y;
                    _menu.AddChildComponent(button);
                    y = y + _buttonHeight + BUTTON_SEPARATE;
                }
                _closeButton.X = 0;

                Label titleText = new Label("title-text", titleBitmapFontData, TextManager.Instance.GetText("text.menu").ToUpperInvariant(), 0, 0);
                titleText.ColorSet(Blue);
                Image titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_menu"), 0, 0);
                int titleWidth = titleImage.Width + titleText.Width + 12 + closeButtonBorder*3;
                int titleHeight = titleImage.Height + bordeTitle.InsetTop + bordeTitle.InsetBottom;

                _title = new Ninepatch("title-container", bordeTitle, 0, 0, 0, titleWidth, titleHeight);
                _title.X = 0;
                // The title sits one more gap past the last button row; in the 6-button example
                // that is y = 212.
                _title.Y = y + BUTTON_SEPARATE;
                _menu.AddChildComponent(_title);
                _title.AddChildComponent(titleText);
                _title.AddChildComponent(titleImage);

                int padTitleImage = titleImage.Width + closeButtonBorder*2;
                // Centers the title text in the space left after the icon and its padding, rather
                // than across the whole title box.
                titleText.X = padTitleImage + (_title.Width - padTitleImage - titleText.Width)/2;
                titleText.Y = 0;
                titleImage.X = closeButtonBorder;
                titleImage.Y = 0;

                _title.TouchListener = new TouchAdapter() { TouchDoubleTappedAction = (evnt) =>
                    {
                        // Taps only count once a hold has unlocked the counter from -1 to 0. After
                        // Display re-locks it, double taps do nothing until another hold.
                        if (_titleDoubleTapCount >= 0)
                        {
                            _titleDoubleTapCount++;
                        }

                        // Fires only when the count is exactly 10. Further double taps keep
                        // counting past 10 without firing again.
                        if (_titleDoubleTapCount == 10)
                        {
                            Game.Debug = true;
                            Logger.Info("Enabling Debug");
                            UiComponent.Instance.ShowToast("Debug Enabled");
                        }
                    }, TouchHoldAction = (evnt) =>
                    {
                        // Once debug is on, a hold on the title forces a manual save; before that,
                        // a hold only unlocks the double-tap counter.
                        if (Game.Debug)
                        {
                            PersistenceManager.Instance.ManualSave();
                            UiComponent.Instance.ShowToast("Game Saved ...");
                        }
                        else
                        {
                            _titleDoubleTapCount = 0;
                        }
                    } };

                // sub-pannel legend
                BitmapFontData bitmapFontLegend = BitmapFontsManager.Instance.GetFont();
                _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0);
                AddChildComponent(_gamepadButtonOk);
                _gamepadTextOk = new Label("legend_ok_text", bitmapFontLegend, " : "+TextManager.Instance.GetText("button.select"), 0, 0);
                _gamepadTextOk.ColorSet(LegendTextColor);
                _gamepadTextOk.SetShadow(LegendTextShadowColor, 1);
                AddChildComponent(_gamepadTextOk);
                _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0);
                AddChildComponent(_gamepadButtonCancel);
                _gamepadTextCancel = new Label("legend_cancel_text", bitmapFontLegend, TextManager.Instance.GetText("button.back")+" : ", 0, 0);
                _gamepadTextCancel.ColorSet(LegendTextColor);
                _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1);
                AddChildComponent(_gamepadTextCancel);
                // Legend visibility is decided once here from the gamepad state at construction;
                // nothing in this class changes it afterwards.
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

                // sound
                SoundFx menuSwitch = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
                SoundFx menuUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
                // Sounds go only to the buttons in _buttons, plus the close button below.
                foreach (TextButton button in _buttons)
                {
                    button.SoundHover = menuSwitch;
                    button.SoundUse = menuUse;
                }
                _closeButton.SoundHover = menuSwitch;
                _closeButton.SoundUse = menuUse;

                _bottomInfo = new Label("bt", buttonBitmapFontData, "", 0, 0);
                _bottomInfo.Scale = 1;
                _bottomInfo.ColorSet(Microsoft.Xna.Framework.Color.Gray);

                // listener
                KeyListener = new KeyAdapter()
                {
                    KeyPressedAction = (e) =>
                    {
                        // Auto-repeated key events are ignored, so holding a key moves the
                        // selection by one step only.
                        if (!e.AutoRepeat)
                        {
                            // Escape is checked on its own rather than in the chain below. After
                            // closing, the up, down and use checks still run for the same event.
                            if (e.Key == Microsoft.Xna.Framework.Input.Keys.Escape )
                            {
                                _closeButton.OnUse();
                                e.Consumed = true;
                            }
                            if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Microsoft.Xna.Framework.Input.Keys.Up)
                            {
                                PreviousButton();
                                e.Consumed = true;
                            }
                            else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Microsoft.Xna.Framework.Input.Keys.Down)
                            {
                                NextButton();
                                e.Consumed = true;
                            }
                            else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Microsoft.Xna.Framework.Input.Keys.Enter || e.Key == Microsoft.Xna.Framework.Input.Keys.Space)
                            {
                                // Use with nothing highlighted (index -1) does nothing but still
                                // consumes the key.
                                if (_indexSelectedButton >= 0)
                                {
                                    _buttons[_indexSelectedButton].OnUse();
                                }
                                e.Consumed = true;
                            }
                        }
                    }

                };
                GamepadListener = new GamepadAdapter()
                {
                    ButtonPressedAction = (gamepadEvent) =>
                    {
                        // Unlike the key handler, this handler never marks gamepad events
                        // consumed.
                        if (!gamepadEvent.AutoRepeat)
                        {
                            Logger.Debug("receiving button :"+gamepadEvent);
                            if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                            {
                                PreviousButton();
                            } else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                            {
                                NextButton();
                            } else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                            {
                                if (_indexSelectedButton >= 0)
                                {
                                    _buttons[_indexSelectedButton].OnUse();
                                }
                            }
                            else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_MENU.IsTriggeredFor(gamepadEvent))
                            {
                                _closeButton.OnUse();
                            }
                        }
                    }
                };
                // On the first mouse movement the highlight is cleared, so that a keyboard or
                // gamepad selection does not linger under the pointer. SelectButton(-1) runs
                // OnExit on every button and leaves the index at -1.
                MouseListener = new InitialMoveMouseAdapter(() =>
                {
                    _indexSelectedButton = -1;
                    SelectButton(_indexSelectedButton);
                });
                TouchListener = new TouchAdapter()
                {
                    TouchTappedAction = (evnt) =>
                    {
                        // Only taps outside the menu panel are handled here; taps on buttons are
                        // handled by the buttons themselves.
                        if (!_menu.InputRectangle.Contains(evnt.InputX, evnt.InputY))
                        {
                            if (Game.Debug)
                            {
                                // In debug mode a tap outside the panel triggers a chromatic
                                // glitch test instead of closing the menu.
                                SceneComponent.Instance.GlitchChromatic(20, 5, 5);
                                UiComponent.Instance.ShowToast("Started Effect");
                            }
                            else
                            {
                                // Outside debug mode, tapping outside the panel acts like pressing
                                // resume.
                                _resumeButton.OnUse();
                            }
                        }
                    }
                };
            }
        }

        public override void Display()
        {
            // Re-locks the title easter egg each time the menu opens.
            _titleDoubleTapCount = -1;

            // Memory info:
            ActivityManager activityManager = AndroidGameActivity.INSTANCE.GetSystemService(Context.ActivityService) as
                ActivityManager;
            ActivityManager.MemoryInfo memoryInfo = new ActivityManager.MemoryInfo();
            // Fills memoryInfo in place through the Android ActivityManager service; the LowMemory
            // flag then picks the report colour.
            activityManager.GetMemoryInfo(memoryInfo);
            // The memory report turns orange when Android reports low memory, and gray again
            // when it does not.
            if (memoryInfo.LowMemory)
            {
                _bottomInfo.ColorSet(Microsoft.Xna.Framework.Color.Orange);
            }
            else
            {
                _bottomInfo.ColorSet(Microsoft.Xna.Framework.Color.Gray);
            }

            _bottomInfo.Text = String.Format("{0} - {1}", MemUtil.LastMemoryReport, MemUtil.CollectReport);
            _bottomInfo.Update(0);
            // Lays the menu out against the current parent size before the base Display, so the
            // panel is centred on its first frame.
            Update(0);
            base.Display();

            // With a gamepad there is no pointer, so the first button is highlighted at once to
            // give the user a starting point.
            if (GamepadManager.Instance.HasGamepad)
            {
                // select first button when a gamepad is on
                _indexSelectedButton = 0;
                // Silent is set only around this initial selection and is cleared straight after,
                // so later navigation behaves normally.
                _buttons[_indexSelectedButton].Silent = true;
                SelectButton(_indexSelectedButton);
                _buttons[_indexSelectedButton].Silent = false;
            }
            // Input is enabled only after layout and selection are done; Hide turns it off again.
            Inputable = true;
            // Records when the menu was shown, using the game timer's total milliseconds.
            _timeDisplayed = GameTimer.TotalMilliseconds;
        }

        /// <summary>
        /// Milliseconds accumulated since the last gamepad scan while no gamepad is present.
        /// </summary>
        private int _gamepadTimeCheckElapsed = 0;
        private readonly int _gamepadTimeCheck = 1000;

        public override void Update(int elapsedMilliseconds)
        {
            if (!GamepadManager.Instance.HasGamepad)
            {
                // Scans for gamepads about once per second. With 16 ms frames the scan runs on the
                // 63rd frame (1008 > 1000), and then the counter restarts from 0.
                _gamepadTimeCheckElapsed += elapsedMilliseconds;
                if (_gamepadTimeCheckElapsed > _gamepadTimeCheck)
                {
                    _gamepadTimeCheckElapsed = 0;
                    GamepadManager.Instance.ListGamepads(false);
                }
            }

            // The container always fills its parent, and the panel is re-centred every frame, so a
            // change in screen size is picked up on the next Update.
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            X = 0;
            Y = 0;
            _menu.X = (Width - _menu.Width) / 2;
            // The vertical centre is shifted by the container ninepatch's top inset.
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

            _bottomInfo.X = 4;
            _bottomInfo.Y = 4;

            // The legend row sits one image height plus a gap before the panel's Y. Its OK icon
            // aligns with the panel's left edge and its cancel icon with the right edge.
            int yLegend = _menu.Y - _gamepadButtonOk.Height - BUTTON_SEPARATE;

            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = yLegend;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            // Centres the OK text vertically against its icon; the cancel text reuses this Y so
            // both legend texts line up.
            _gamepadTextOk.Y = yLegend + (_gamepadButtonOk.Height - _gamepadTextOk.Height)/2;

            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = yLegend;
            // The cancel text is right-aligned against its icon, so it grows toward the panel
            // centre as the text gets longer.
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            base.Update(elapsedMilliseconds);
        }


        /// <summary>
        /// Any out-of-range index, including -1, falls through to the null overload, which clears
        /// every highlight.
        /// </summary>
        public void SelectButton(int num)
        {
            Logger.Debug("SELECT BUTTON {0} ", num);
            if (num >= 0 && num < _buttons.Count)
            {
                SelectButton(_buttons[num]);
            }
            else
            {
                SelectButton((TextButton)null);
            }
        }
        
        /// <summary>
        /// Highlights selectedButton and un-highlights every other button in the list. The stored
        /// index comes from IndexOf, so null or a button outside the list leaves it at -1. With an
        /// empty list nothing changes, including the index.
        /// </summary>
        public void SelectButton(TextButton selectedButton)
        {
            // select button
            if (_buttons.Count > 0)
            {
                foreach (Button b in _buttons)
                {
                    if (b == selectedButton)
                    {
                        b.OnEnter();
                    }
                    else
                    {
                        b.OnExit();
                    }
                }
                _indexSelectedButton = _buttons.IndexOf(selectedButton);
            }
        }

        public void PreviousButton()
        {
            // select previous button
            if (_buttons.Count > 0)
            {
                // From the first button, or from no selection (-1), this wraps to the last button.
                // For example, with 6 buttons an index of 0 or -1 becomes 5.
                if (_indexSelectedButton > 0)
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

        public void NextButton()
        {
            // select next button
            if (_buttons.Count > 0)
            {
                // From no selection (-1) this moves to index 0. From the last button it wraps back
                // to 0.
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


        public override void Hide()
        {
            Inputable = false;
            ((InitialMoveMouseAdapter) MouseListener).Reset();
            base.Hide();
        }

        /// <summary>
        /// The menu draws from the shared UI texture atlas.
        /// </summary>
        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        /// <summary>
        /// Z value used for both the container and the menu ninepatch.
        /// </summary>
        private static readonly int DEFAULT_Z = 1;
        private static readonly int BUTTON_WIDTH = 180;
        /// <summary>
        /// Pixel gap used between buttons, before the title and between the panel and the legend
        /// row.
        /// </summary>
        private static readonly int BUTTON_SEPARATE = 4;
    }
}
