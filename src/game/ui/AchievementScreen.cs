/*
 * Shows the player's achievements as a full-screen, scrollable list with a back button, a title,
 * an unlocked/total counter and gamepad legends. AchievementScreen builds the layout once in its
 * constructor. Display rebuilds the AchievementItem rows from AchievementManager each time the
 * screen is shown. Keyboard, gamepad, mouse wheel and touch input feed into Scroll, SelectItem,
 * PreviousItem and NextItem, which share _itemIndex (-1 means no row) and the
 * _yTop/_yBottom/_yScroll scroll state. Vertical positions grow upward: the first row sits highest
 * and each later row lower, so raising _yScroll lifts the list to reveal later rows.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.font;
using game.input;
using game.logger;
using game.manager;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using game.timer;

namespace game.ui
{
    public class AchievementScreen: UiItem
    {

        internal static readonly Logger Logger = LogManager.GetLogger(typeof(AchievementScreen));

        private readonly BitmapFontData _simpleFont;
        private readonly BitmapFontData _boldFont;
        private readonly ulong _timeInput = 100;
        private readonly Ninepatch _achNinepatch;
        private Label _progressLabel;
        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly Ninepatch _menu;
        private readonly Ninepatch _title;
        private readonly NinepatchData _menuNinepatchData;
        
        private readonly Image _arrowDown;
        private readonly Image _arrowUp;
        private readonly TextButton _closeButton;
        private readonly Image _gamepadButtonOk;
        private readonly Label _gamepadTextOk;
        private readonly Image _gamepadButtonCancel;
        private readonly Label _gamepadTextCancel;
        private readonly List<AchievementItem> _achievementItems;

        private static readonly int DefaultZ = 1;
        
        private static readonly int MenuWidth = 300;
        private static readonly int MenuHeight = 224;
        private static int _contentPadding = 4;
        /// <summary>
        /// Vertical gap between consecutive rows, used both when placing rows and when computing
        /// _yBottom.
        /// </summary>
        private static int _itemPadding = 1;

        private ulong _timeDisplayed;
        /// <summary>
        /// Index of the selected row in _achievementItems, or -1 when none is selected;
        /// PreviousItem, NextItem and the debug lock/unlock keys read it.
        /// </summary>
        private int _itemIndex;
        /// <summary>
        /// Highest allowed _yScroll, where the first row touches the top of the box; it is set in
        /// Display from the box content height minus one row height.
        /// </summary>
        private int _yTop;
        /// <summary>
        /// Lowest-row limit for _yScroll: the value at which the last row sits 3 pixels above the
        /// box bottom.
        /// </summary>
        private int _yBottom;
        /// <summary>
        /// Current Y of the first row; Scroll clamps it between _yTop and _yBottom and stacks the
        /// other rows below it.
        /// </summary>
        private int _yScroll;

        private System.Action _closeCallback;

        /// <summary>
        /// Built hidden at a placeholder 1000x1000 size that Update replaces with the parent's
        /// size. Children inside the menu are positioned with Y measured upward: the back button at
        /// the bottom, the achievement box above it, the title above that.
        /// </summary>
        public AchievementScreen() : base("achievements-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            // window
            Visible = false;
            var boxWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            var boxPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var boxBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");
            
            _achievementItems = new List<AchievementItem>();
            
            _simpleFont = BitmapFontsManager.Instance.GetFont();
            _boldFont = BitmapFontsManager.Instance.GetBoldFont();
            
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);
            
            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_loadsoul"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);
            
            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MenuWidth, MenuHeight);
            AddChildComponent(_menu);
            
            // back button
            var buttonHeight = _simpleFont.UiHeight + boxPink.InsetBottom + boxPink.InsetTop;
            // The temporary label exists only to measure the text. The button is that width plus 8
            // pixels, and its height is one font line plus the pink box's top and bottom insets.
            var buttonTextPadding = 2;
            var backButtonText = "<   " + TextManager.Instance.GetText("button.back");
            var tmpLabel = new Label("dummy", _simpleFont, backButtonText);
            _closeButton = new TextButton("back", boxPink, boxBlue, backButtonText, _simpleFont, Color.White, Blue, _contentPadding + 1, 0, 0, tmpLabel.Width + buttonTextPadding * 4, buttonHeight);
            // CloseCallback is read at click time, so a callback assigned after construction is
            // still used; while it is null the click does nothing.
            _closeButton.Callback = () =>
            {
                if (CloseCallback != null)
                {
                    CloseCallback();
                };
            };
            _menu.AddChildComponent(_closeButton);
            
            
            // The box spans the menu's content width minus padding on both sides and starts
            // _contentPadding above the back button's top edge.
            var contentWidth = _menu.ContentItem.Width - (_contentPadding * 2);
            var contentHeight = 11 + 11 + 152;
            var contentX = _contentPadding;
            var contentY = _closeButton.Y + _closeButton.Height + _contentPadding;
            _achNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), contentX, contentY, DefaultZ, contentWidth, contentHeight);
            _menu.AddChildComponent(_achNinepatch);

            _arrowDown = new Image("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DefaultZ);
            _menu.AddChildComponent(_arrowDown);
            // Centred horizontally and straddling the box's lower edge, half of the arrow below
            // it; Scroll decides its visibility.
            _arrowDown.X = (_achNinepatch.Width - _arrowDown.Width) / 2;
            _arrowDown.Y = _achNinepatch.Y - (_arrowDown.Height / 2) ;
            _arrowDown.UpdateGeometry(0);
            _arrowDown.Visible = false;
            
            _arrowUp = new Image("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DefaultZ);
            _menu.AddChildComponent(_arrowUp);
            _arrowUp.X = (_achNinepatch.Width - _arrowDown.Width) / 2;
            // Straddles the box's upper edge, mirroring the down arrow.
            _arrowUp.Y = _achNinepatch.Y + _achNinepatch.Height - (_arrowDown.Height / 2);
            _arrowUp.UpdateGeometry(0);
            _arrowUp.Visible = false;
            
            // title
            var titleString = TextManager.Instance.GetText("achievements.title");
            var titleText = new Label("title-text", _boldFont, titleString.ToUpperInvariant());
            titleText.ColorSet(Blue);
            
            var titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_load"), 0, 0, 0);

            var padding = 2;
            
            // Sized to hold the icon, the text, a fixed 12-pixel margin and three paddings; for
            // example, a 16-pixel icon and 50-pixel text give 16 + 50 + 12 + 6 = 84.
            var titleWidth = titleImage.Width + titleText.Width + (4 + 8) + padding * 3;
            var titleHeight = titleImage.Height + boxWhite.InsetTop + boxWhite.InsetBottom;
            _title = new Ninepatch("title-container", boxWhite, 0, 0, 0, titleWidth, titleHeight);
            _title.X = _contentPadding + 1;
            _title.Y = _achNinepatch.Y + _achNinepatch.Height + _contentPadding;
            _menu.AddChildComponent(_title);
            _title.AddChildComponent(titleText);
            _title.AddChildComponent(titleImage);
            
            var titleImageWidth = titleImage.Width + padding * 2;
            // Centres the text in the space right of the icon; with width 84, icon block 16 + 4 =
            // 20 and text 50, X = 20 + (84 - 20 - 50) / 2 = 27.
            titleText.X = titleImageWidth + (_title.Width - titleImageWidth - titleText.Width) / 2;
            titleText.Y = (BitmapFontsManager.Instance.IsCJK() ? -3 : -1);
            titleImage.X = padding;
            titleImage.Y = 0;
            
            // legend
            BitmapFontData legendFont = BitmapFontsManager.Instance.GetFont();
            // The legend icons use the textures of the bound UI select and back buttons; Update
            // positions them relative to the menu.
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", legendFont, " : " + TextManager.Instance.GetText("button.select"));
            _gamepadTextOk.ColorSet(LegendTextColor);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);
            
            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", legendFont, TextManager.Instance.GetText("button.back") + " : ");
            _gamepadTextCancel.ColorSet(LegendTextColor);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextCancel);

            // Legend visibility is decided once, when the screen is constructed.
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


            // Only fresh presses act, never auto-repeats, and only the keys handled below are
            // marked consumed.
            KeyListener = new KeyAdapter()
            {
                KeyPressedAction = (KeyEvent keyEvent) =>
                {
                    Logger.Trace("receiving key : {0}", keyEvent);
                    if (!keyEvent.AutoRepeat)
                    {
                        if (keyEvent.Key == Keys.Escape)
                        {
                            _closeButton.OnUse();
                            keyEvent.Consumed = true;
                        }
                        else if (InputComponent.KEY_UP.IsTriggeredFor(keyEvent) || keyEvent.Key == Keys.Up)
                        {
                            PreviousItem();
                            keyEvent.Consumed = true;
                        }
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(keyEvent) || keyEvent.Key == Keys.Down)
                        {
                            NextItem();
                            keyEvent.Consumed = true;
                        }
                        else if (InputComponent.KEY_INTERACT.IsTriggeredFor(keyEvent) || keyEvent.Key == Keys.Enter || keyEvent.Key == Keys.Space)
                        {
                            // Enter, Space or interact activates the back button only while the
                            // pointer hovers it; otherwise the key is consumed and does nothing
                            // outside debug builds.
                            if (_closeButton.IsMouseOver())
                            {
                                _closeButton.OnUse();
                            }
                            else
                            {
                                // _itemIndex is -1 when nothing is selected; then nothing is
                                // unlocked.
                                if (Game.Debug && keyEvent.AltDown && keyEvent.CtrlDown && keyEvent.ShiftDown && _itemIndex >= 0)
                                {
                                    _achievementItems[_itemIndex].Unlock();
                                }
                            }
                            keyEvent.Consumed = true;
                        }
                        else if (keyEvent.Key == Keys.Back)
                        {
                            if (!_closeButton.IsMouseOver())
                            {
                                if (Game.Debug && keyEvent.AltDown && keyEvent.CtrlDown && keyEvent.ShiftDown && _itemIndex >= 0)
                                {
                                    _achievementItems[_itemIndex].Lock();
                                }
                            }
                            keyEvent.Consumed = true;
                        }
                    }
                }
            };
            // Gamepad events are never marked consumed here, and in debug builds Activate unlocks
            // the selected row without any modifier buttons.
            GamepadListener = new GamepadAdapter()
            {
                ButtonPressedAction = (GamepadEvent gamepadEvent) =>
                {
                    if (!gamepadEvent.AutoRepeat)
                    {
                        Logger.Trace("receiving button : {0}", gamepadEvent);
                        if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
                        {
                            PreviousItem();
                        }
                        else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
                        {
                            NextItem();
                        }
                        else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                        else if (InputComponent.BUTTON_ACTIVATE.IsTriggeredFor(gamepadEvent))
                        {
                            if (Game.Debug && _itemIndex >= 0)
                            {
                                _achievementItems[_itemIndex].Unlock();
                            }
                        }
                    }
                }
            };
            // Clears the selection when this adapter fires, so mouse use starts with no
            // highlighted row; Hide calls Reset on this adapter.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _itemIndex = -1;
                SelectItem(-1);
            });
            _arrowDown.MouseListener = new MouseAdapter()
            {
                MouseClickedAction = (MouseEvent evnt) =>
                {
                    NextItem();
                }
            };
            _arrowUp.MouseListener = new MouseAdapter()
            {
                MouseClickedAction = (MouseEvent evnt) =>
                {
                    PreviousItem();
                }
            };
            // Each wheel event moves the selection by one row and relies on SelectItem's
            // auto-scroll to bring that row into view; a positive vertical difference goes to the
            // next row.
            _menu.ContentItem.MouseListener = new MouseAdapter()
            {
                MouseScrolledAction = (MouseEvent evnt) =>
                {
                    if (evnt.ScrollEvent)
                    {
                        if (evnt.ScrollVDiff != 0)
                        {
                            if (evnt.ScrollVDiff > 0)
                            {
                                NextItem();
                            }
                            else if (evnt.ScrollVDiff < 0)
                            {
                                PreviousItem();
                            }
                        }
                    }
                }
            };
            // Touch drags move the list directly without changing the selection. The difference is
            // divided by the UI scale to turn screen distance into UI units and negated before
            // being passed to Scroll.
            TouchListener = new TouchAdapter()
            {
                TouchScrolledAction = (TouchEvent evnt) =>
                {
                    if (evnt.ScrollEvent)
                    {
                        if (evnt.ScrollVDiff != 0)
                        {
                            Scroll(-evnt.ScrollVDiff / DisplayManager.Instance.UiScale);
                        }
                    }
                }
            };
            // Hovering the back button plays the switch sound and using it plays the accept sound.
            var soundSwitch = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var soundCancel = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            _closeButton.SoundHover = soundSwitch;
            _closeButton.SoundUse = soundCancel;
        }

        /// <summary>
        /// Rebuilds the rows on every show, so achievements unlocked since the last visit appear
        /// with their current state.
        /// </summary>
        public override void Display()
        {
            // Sizes and centres the screen to the parent before anything is measured or shown.
            Update(0);
            
            var achievements = AchievementManager.Instance.ListAchievements();
            // Clearing both the list and the box's children keeps rows from stacking up when
            // Display is called again.
            _achievementItems.Clear();
            _achNinepatch.RemoveAllChildComponent();

            var enabled = 0;
            if (achievements != null)
            {
                foreach (var entry in achievements)
                {
                    var achievementName = entry.Key;
                    var achievementUnlocked = entry.Value;
                    // Each row gets a content height of three font lines and the box's content
                    // width, in the order the returned collection enumerates.
                    _achievementItems.Add(new AchievementItem(this, string.Format("ach-item-{0}", achievementName), achievementName, achievementUnlocked, BitmapFontsManager.Instance.GetFont().UiHeight * 3, _achNinepatch.ContentItem.Width, true));
                    if (achievementUnlocked)
                    {
                        ++enabled;
                    }
                }
            }
            
            // With no rows, the scroll bounds keep their previous values and only the counter is
            // rebuilt, reading 0/0.
            if(_achievementItems.Count > 0)
            {
                foreach(var achievementItem in _achievementItems)
                {
                    _achNinepatch.AddChildComponent(achievementItem);
                }
                // Example: box content height 170, row height 40 and padding 1 with 5 rows give
                // _yTop = 130 and _yBottom = 41 * 4 + 3 = 167. Scrolling from 130 to 167 moves the
                // last row from Y -34 up to Y 3.
                _yTop = _achNinepatch.ContentItem.Height - _achievementItems[0].Height;
                _yBottom = (_achievementItems[0].Height + _itemPadding) * (_achievementItems.Count() - 1) + 3;
                _yScroll = _yTop;
                // A zero scroll applies the row positions and arrow visibility without moving the
                // list.
                Scroll(0);
                // With a gamepad the first row is preselected; otherwise every new row starts
                // unselected.
                if (GamepadManager.Instance.HasGamepad)
                {
                    SelectItem(0);
                }
            }

            // The previous counter label is removed so each Display leaves exactly one.
            if (_progressLabel != null)
            {
                _menu.RemoveChildComponent(_progressLabel);
            }
            _progressLabel = new Label("progress-text", _boldFont, string.Format("{0}/{1}", enabled, _achievementItems.Count));
            // Pink when every achievement is unlocked, which includes the empty 0/0 case.
            _progressLabel.ColorSet(enabled == _achievementItems.Count ? Pink : Color.White);
            // Right-aligned with the box's right edge and top-aligned with the title's top edge.
            _progressLabel.X = _achNinepatch.X + _achNinepatch.Width - _progressLabel.Width;
            _progressLabel.Y = _title.Y + _title.Height - _progressLabel.Height;
            _menu.AddChildComponent(_progressLabel);
            
            base.Display();
            // Input and the CRT effect are turned on only after the base Display; Hide turns both
            // off.
            Inputable = true;
            _timeDisplayed = GameTimer.TotalMilliseconds;
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Recomputes the whole outer layout from the parent's current size on every call, so a
        /// resized parent is followed.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            Y = 0;
            
            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;
            
            _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;
            
            _menu.X = (Width - _menu.Width) / 2;
            // The menu is centred, then raised by the container's top inset.
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;
            
            var legendPaddingTop = 6;
            // The legend row sits 6 pixels below the menu's bottom edge. Select is on the left
            // with its text to the right of the icon; back is on the right with its text to the
            // left of the icon.
            var legendY = _menu.Y - _gamepadButtonOk.Height - legendPaddingTop;
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = legendY;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = legendY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = _gamepadButtonOk.Y;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;
            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Takes a relative offset, clamps the result into [_yTop, _yBottom], then restacks every
        /// row from _yScroll downward. Example: with _yScroll 150, _yBottom 167 and y 30, the 180
        /// overshoots and _yScroll becomes 167.
        /// </summary>
        private void Scroll(int y)
        {
            if (_yScroll + y < _yTop)
            {
                _yScroll = _yTop;
            }
            else if (_yScroll + y > _yBottom)
            {
                _yScroll = _yBottom;
            }
            else
            {
                _yScroll += y;
            }

            y = _yScroll;
            foreach (var achievementItem in _achievementItems)
            {
                achievementItem.Y = y;
                y -= achievementItem.Height + _itemPadding;
            }
            // The up arrow shows while rows are hidden above (not at _yTop), the down arrow while
            // rows are hidden below (not at _yBottom).
            _arrowUp.Visible = _yScroll !=_yTop;
            _arrowDown.Visible = _yScroll != _yBottom;
        }
        
        /// <summary>
        /// Any out-of-range number, including -1, clears the selection without scrolling.
        /// </summary>
        public void SelectItem(int num)
        {
            if(num >= 0 && num < _achievementItems.Count)
            {
                SelectItem(_achievementItems[num], true);
            }
            else
            {
                SelectItem(null, true);
            }
        }
        
        /// <summary>
        /// Exactly one item ends up selected, or none when achievementItem is null. Hovering with
        /// the mouse passes autoScroll = false so the list does not jump under the pointer.
        /// </summary>
        public void SelectItem(AchievementItem achievementItem, bool autoScroll)
        {
            if(_achievementItems.Count > 0)
            {
                foreach(var otherItem in _achievementItems)
                {
                    // Assigning Selected on every row makes sure no other row stays highlighted.
                    otherItem.Selected = otherItem == achievementItem;
                }
                // List.IndexOf returns -1 for null or a row not in the list, which keeps
                // _itemIndex at -1 for "no selection".
                _itemIndex = _achievementItems.IndexOf(achievementItem);
                if (autoScroll && achievementItem != null)
                {
                    // A row below the box bottom (negative Y) is lifted until its Y is 0; for
                    // example Y -12 gives Scroll(12).
                    int ys = achievementItem.Y;
                    if (ys < 0)
                    {
                        Scroll(-ys);
                    }
                    // A row above _yTop is lowered in 29-pixel steps until it is at or below
                    // _yTop; for example Y 150 with _yTop 130 takes one step, to 121.
                    while (achievementItem.Y > _yTop)
                    {
                        Scroll(-29);
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves the selection up one row. From the first row or from no selection, it scrolls the
        /// last row into view and then clears the selection, leaving _itemIndex at -1.
        /// </summary>
        public void PreviousItem()
        {
            if(_achievementItems.Count > 0)
            {
                // While the pointer is over the back button, the index is set past the end so the
                // decrement lands on the last row.
                if (_closeButton.IsMouseOver())
                {
                    _itemIndex = _achievementItems.Count;
                }
                if (_itemIndex > 0)
                {
                    --_itemIndex;
                }
                else
                {
                    // Selecting the last row first scrolls it into view (and plays its select
                    // sound); the second call removes the highlight without scrolling back.
                    SelectItem(_achievementItems.Count - 1);
                    SelectItem(-1);
                    return;
                }
                SelectItem(_itemIndex);
            }
        }
        
        /// <summary>
        /// Moves the selection down one row and clears it past the last row instead of wrapping.
        /// With 3 rows: -1 → 0 → 1 → 2 → none → 0.
        /// </summary>
        public void NextItem()
        {
            if(_achievementItems.Count > 0)
            {
                // Index 0 without row 0 selected counts as "nothing selected", so that case falls
                // through to clearing and sets the index to -1.
                if (_itemIndex != 0 || _achievementItems[0].Selected)
                {
                    if (_itemIndex != _achievementItems.Count() - 1)
                    {
                        ++_itemIndex;
                        SelectItem(_itemIndex);
                        return;
                    }
                }
                SelectItem(-1);
            }
        }
        
        /// <summary>
        /// Reverses what Display turned on: input, the CRT effect and the first-move mouse
        /// adapter's state.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        public System.Action CloseCallback
        {
            get => _closeCallback;
            set => _closeCallback = value;
        }
    }

    /// <summary>
    /// One achievement row: a white nine-patch tinted pink when unlocked, gray when locked and
    /// Blue2 while selected, holding an icon, a bold name and an optional description.
    /// </summary>
    public class AchievementItem : Ninepatch
    {
        
        
        private static readonly int _contentPadding = 2;

        private string _name;
        /// <summary>
        /// Used only to reserve label width; the icon itself is sized to contentHeight.
        /// </summary>
        private static readonly int _iconHeight = 32;
        private bool _selected;
        private bool _unlocked;

        public AchievementItem(AchievementScreen screen, string id, string name, bool unlocked, int contentHeight, int width, bool displayDesc) : base(id, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 1, width, 0)
        {
            _name = name;
            // Total height is the content height plus 2-pixel padding above and below plus the
            // box's insets.
            Height = contentHeight + (_contentPadding * 2) + NinepatchData.InsetBottom + NinepatchData.InsetTop;
            _unlocked = unlocked;
            ColorSet(_unlocked ? Pink : Microsoft.Xna.Framework.Color.Gray);

            // Locked achievements use the icon texture with the "_off" suffix.
            var iconImage = new Image("icon-" + _name, TextureManager.Instance.GetTexture(string.Format("ui_{0}{1}", _name, _unlocked ? "" : "_off")), 0, 0, 0, contentHeight, contentHeight);
            AddChildComponent(iconImage);


            // Label width is the row width minus the insets, the reserved icon width and six
            // paddings (12 pixels).
            var labelWidth = Width - (NinepatchData.InsetLeft + _iconHeight + _contentPadding * 6 + NinepatchData.InsetRight);
            var nameLabel = new BitmapText("name-" + _name, BitmapFontsManager.Instance.GetBoldFont(), TextManager.Instance.GetText(string.Format("{0}.aname", _name)), 0, 0, 0, labelWidth, contentHeight, true);
            AddChildComponent(nameLabel);
            var descLabel = new BitmapText("desc-" + _name, BitmapFontsManager.Instance.GetFont(), TextManager.Instance.GetText(string.Format("{0}.desc", _name)), 0, 0, 0, labelWidth, contentHeight, true);
            descLabel.ColorSet(Color.LightGray);
            if (displayDesc)
            {
                AddChildComponent(descLabel);
            }

            
            iconImage.X = _contentPadding;
            iconImage.Y = _contentPadding;
            nameLabel.X =  iconImage.X + iconImage.Width + (_contentPadding * 2);
            // The name label is placed one font line below the content top, and the description is
            // placed one name-text height below the name, Y growing upward.
            nameLabel.Y = contentHeight - BitmapFontsManager.Instance.GetFont().UiHeight + _contentPadding;
            descLabel.X = nameLabel.X;
            descLabel.Y = nameLabel.Y - nameLabel.GetTextHeight();
            UpdateGeometry(0);

            // Hovering selects this row without auto-scrolling. Clicking opens the achievement
            // screen only for a row built without a screen, closing it again by hiding the current
            // component.
            MouseListener = new MouseAdapter()
            {
                MouseEnteredAction = (MouseEvent evnt) =>
                {
                    if(screen != null)
                    {
                        screen.SelectItem(this, false);
                    }
                },
                MouseClickedAction = (MouseEvent evnt) =>
                {
                    if(screen == null)
                    {
                        UiComponent.Instance.ShowAchievementScreen(() => UiComponent.Instance.HideCurrentComponent());
                    }
                },
            };
        }

        /// <summary>
        /// The setter acts only on a real change; selecting tints the row Blue2 and plays the
        /// switch sound, and deselecting restores the locked/unlocked tint.
        /// </summary>
        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    if (_selected)
                    {
                        ColorSet(Blue2);    
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch"));
                    } else
                    {
                        ColorSet(_unlocked ? Pink : Microsoft.Xna.Framework.Color.Gray);
                    }
                }
            }
        }
        
        /// <summary>
        /// Records the unlock through AchievementManager, then toggles Selected off and on so the
        /// setter runs and the row ends up selected with its state updated.
        /// </summary>
        public void Unlock()
        {
            AchievementManager.Instance.UnlockAchievement(_name);
            this._unlocked = true;
            this.Selected = false;
            this.Selected = true;
        }

        /// <summary>
        /// The reverse of Unlock, with the same off-and-on toggle of Selected; the row also ends up
        /// selected.
        /// </summary>
        public void Lock()
        {
            AchievementManager.Instance.LockAchievement(_name);
            this._unlocked = false;
            this.Selected = false;
            this.Selected = true;
        }
    }
}
