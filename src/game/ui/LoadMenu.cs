/*
 * Shows a full-screen menu that lists stored saves, with a back button, two scroll arrows and a
 * gamepad legend. The constructor builds the fixed layout and wires keyboard, gamepad, mouse and
 * touch input. Display rebuilds the rows each time the menu is shown, and Update recentres
 * everything on the parent's size. Focus is held in one shared index, _itemIndex, which is -1
 * while the back button has focus. PreviousItem and NextItem cycle that index through the rows and
 * the button, and SelectItem scrolls the chosen row into view. Scroll places every row from one
 * offset, _yScroll, which is kept between _yTop and _yBottom.
 */
using System;
using System.Collections.Generic;

using game.component;
using game.font;
using game.input;
using game.level;
using game.logger;
using game.manager;
using game.ninepatch;
using game.persistence;
using game.persistence.pojo;
using game.sound;
using game.sprite;
using game.story;
using game.text;
using game.texture;
using game.timer;
using game.util;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    /**
	 * A menu to load a save
	 */
    public class LoadMenu : UiItem
    {
        /// <summary>
        /// Shared with LoadMenuItem, which logs through it when a save is chosen.
        /// </summary>
        internal static readonly Logger Logger = LogManager.GetLogger(typeof(LoadMenu));

        private static readonly int DefaultZ = 1;
        private static readonly int MenuWidth = 260;
        private static readonly int MenuHeight = 196;
        private static int _contentPadding = 4;
        /// <summary>
        /// Vertical gap between rows. Scroll and the _yBottom bound both add it to each row's
        /// height.
        /// </summary>
        private static int _itemPadding = 1;
        
        protected internal readonly BitmapFontData SimpleFont;
        protected readonly BitmapFontData BoldFont;
        protected internal readonly Ninepatch LoadNinepatch;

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

        /// <summary>
        /// Rows in display order, with the fake row last when it is present. _itemIndex indexes
        /// this list.
        /// </summary>
        private readonly List<LoadMenuItem> _menuItems;

        /// <summary>
        /// Game time in milliseconds at the most recent Display.
        /// </summary>
        private ulong _timeDisplayed;
        private readonly ulong _timeInput = 100;
        /// <summary>
        /// -1 means no row has focus, because the back button or the mouse has it. The index starts
        /// at 0 with no row marked Selected, and NextItem treats that state like having no focus.
        /// </summary>
        private int _itemIndex = 0;
        /// <summary>
        /// _yScroll is the Y given to the first row. Each later row sits lower by its height plus
        /// _itemPadding, and _yTop and _yBottom bound _yScroll.
        /// </summary>
        private int _yTop;
        private int _yBottom;
        private int _yScroll;
        
        /// <summary>
        /// Optional. When it is set, the back button runs it instead of hiding the current UI
        /// component.
        /// </summary>
        private Action _closeCallback;
        
        public LoadMenu() : base("credits-container", 0, 0, DefaultZ, 1000, 1000)
        {
            // Stays hidden until Display is called.
            Visible = false;
            
            var boxWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            var boxPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            var boxBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            _menuItems = new List<LoadMenuItem>();

            SimpleFont   = BitmapFontsManager.Instance.GetFont();
            BoldFont     = BitmapFontsManager.Instance.GetBoldFont();
            
            // background image
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            // The white box texture, tinted black; Update stretches it over the whole parent area.
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);
            
            // background image
            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_loadsoul"), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);
            
            // menu container
            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MenuWidth, MenuHeight);
            AddChildComponent(_menu);
			
            var closeButtonOffset = 2;
            var backText = "<   " + TextManager.Instance.GetText("button.back");
            var backLabel = new Label("dummy", SimpleFont, backText);
            // The width fits the label text plus 8 units of margin, and the height is one UI text
            // line plus the box's top and bottom insets. backLabel is only used to measure that
            // text.
            _closeButton = new InnerCloseButton(this, "back", boxPink, boxBlue, backText, SimpleFont, Color.White, Blue,
                _contentPadding + 1, 0, 0, backLabel.Width + closeButtonOffset * 4, SimpleFont.UiHeight + boxPink.InsetBottom + boxPink.InsetTop);
            // The menu starts with the back button entered. InnerCloseButton.OnEnter also clears
            // any row selection.
            _closeButton.OnEnter();
            _closeButton.Callback = () =>
            {
                if (_closeCallback != null)
                {
                    _closeCallback.Invoke();
                }
                else
                {
                    UiComponent.Instance.HideCurrentComponent();
                }
            };
            _menu.AddChildComponent(_closeButton);

            // The list container spans the menu's content width minus padding on both sides. It
            // sits just past the back button along Y.
            var containerWidth = _menu.ContentItem.Width - _contentPadding * 2;
            var containerX = _contentPadding;
            var containerHeight = 146;
            var containerY = _closeButton.Y + _closeButton.Height + _contentPadding;
            LoadNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), containerX, containerY, DefaultZ, containerWidth, containerHeight);
            _menu.AddChildComponent(LoadNinepatch);

            // arrows
            _arrowDown = new Image("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DefaultZ);
            _menu.AddChildComponent(_arrowDown);
            // Both arrows are centred on the container's width and straddle its two horizontal
            // edges: the down arrow at the container's Y, the up arrow at Y plus height. Scroll
            // decides when each one shows.
            _arrowDown.X = (LoadNinepatch.Width - _arrowDown.Width) / 2;
            _arrowDown.Y = LoadNinepatch.Y - _arrowDown.Height/2;
            _arrowDown.UpdateGeometry(0);
            _arrowDown.Visible = false;

            _arrowUp = new Image("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DefaultZ);
            _menu.AddChildComponent(_arrowUp);
            _arrowUp.X = (LoadNinepatch.Width - _arrowDown.Width) / 2;
            _arrowUp.Y = LoadNinepatch.Y + LoadNinepatch.Height - _arrowDown.Height/2;
            _arrowUp.UpdateGeometry(0);
            _arrowUp.Visible = false;
            
            var menuTitle  = TextManager.Instance.GetText("button.load").ToUpperInvariant();
            var titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_load"));
            var titleText  = new Label("title-text",  BoldFont, menuTitle);
            titleText.ColorSet(Blue);

            closeButtonOffset = 2;
            // The title box fits the icon, the text and 18 units of margin (12 plus 3 times 2).
            var titleContainerWidth  = titleImage.Width + titleText.Width + 12+closeButtonOffset*3;
            var titleContainerHeight = titleImage.Height+boxWhite.InsetTop+boxWhite.InsetBottom;
            _title = new Ninepatch("title-container", boxWhite, 0, 0, 0, titleContainerWidth, titleContainerHeight);
            _title.X = _contentPadding + 1;
            // Placed beyond the list container, on the side away from the back button.
            _title.Y = LoadNinepatch.Y+LoadNinepatch.Height+_contentPadding;
            _menu.AddChildComponent(_title);

            _title.AddChildComponent(titleText);
            _title.AddChildComponent(titleImage);

            var offsetX = titleImage.Width + closeButtonOffset * 2;
            // Centres the text in the space to the right of the icon. offsetX is the icon width
            // plus 4.
            titleText.X = offsetX + (_title.Width - offsetX - titleText.Width) / 2;
            // The text is nudged vertically by a different fixed amount when the font is reported
            // as CJK.
            titleText.Y = (BitmapFontsManager.Instance.IsCJK()) ? -3 : -1;
            titleImage.X = closeButtonOffset;
            titleImage.Y = 0;

            // gamepad legend
            var legendFont = BitmapFontsManager.Instance.GetFont();
            _gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName));
            AddChildComponent(_gamepadButtonOk);
            _gamepadTextOk = new Label("legend_ok_text", legendFont, " : " + TextManager.Instance.GetText("button.select"));
            _gamepadTextOk.ColorSet(LegendTextColor);
            _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextOk);
            _gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName));
            AddChildComponent(_gamepadButtonCancel);
            _gamepadTextCancel = new Label("legend_cancel_text", legendFont, TextManager.Instance.GetText("button.back")+" : ");
            _gamepadTextCancel.ColorSet(LegendTextColor);
            _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
            AddChildComponent(_gamepadTextCancel);

            // Legend visibility is decided only once, here, from whether a gamepad is present when
            // the menu is built.
            if (GamepadManager.Instance.HasGamepad)
            {
                _gamepadButtonOk.Visible     = true;
                _gamepadTextOk.Visible       = true;
                _gamepadButtonCancel.Visible = true;
                _gamepadTextCancel.Visible   = true;
            }
            else
            {
                _gamepadButtonOk.Visible     = false;
                _gamepadTextOk.Visible       = false;
                _gamepadButtonCancel.Visible = false;
                _gamepadTextCancel.Visible   = false;
            }

            var loadSelectSound = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            var loadEnterSound  = SoundMusicComponent.Instance.GetSound("fx_ui_accept");

            _closeButton.SoundHover = loadSelectSound;            
            _closeButton.SoundUse = loadEnterSound;            

            KeyListener = new KeyAdapter()
            {
                KeyPressedAction = (e) =>
                {
                    // Only fresh presses act; auto-repeated key events are ignored. Every key
                    // handled below is marked consumed.
                    if (!e.AutoRepeat)
                    {
                        // escape
                        if (e.Key == Keys.Escape)
                        {
                            _closeButton.OnUse();
                            e.Consumed = true;
                        }
                        // del
                        else if (e.Key == Keys.Delete)
                        {
                            // Deleting applies only to a focused row. With the back button focused
                            // (-1), the key is still consumed.
                            if (_itemIndex >= 0 && _itemIndex < _menuItems.Count)
                            {
                                DeleteItem(_menuItems[_itemIndex]);
                            }
                            e.Consumed = true;
                        }
                        // end
                        else if (e.Key == Keys.End)
                        {
                            // On an empty list this passes -1, which changes nothing.
                            SelectItem(_menuItems.Count - 1);
                            e.Consumed = true;
                        }
                        // home
                        else if (e.Key == Keys.Home)
                        { 
                            SelectItem(0);
                            e.Consumed = true;
                        }
                        // page down
                        else if (e.Key == Keys.PageDown)
                        {
                            // Paging is five single steps. Near either end it passes through the
                            // back button and carries on from the other end of the list.
                            for(var i=0; i<5; i++)
                            {
                                NextItem();
                            }
                            e.Consumed = true;
                        }
                        // page up
                        else if (e.Key == Keys.PageUp)
                        {
                            for(var i=0; i<5; i++)
                            {
                                PreviousItem();
                            }
                            e.Consumed = true;
                        }
                        // up
                        else if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
                        {
                            PreviousItem();
                            e.Consumed = true;
                        }
                        // down
                        else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
                        {
                            NextItem();
                            e.Consumed = true;
                        }
                        // enter
                        else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter || e.Key == Keys.Space)
                        {
                            // Enter acts on the back button while it has the pointer. Otherwise it
                            // loads the current item; with no item selected (-1, or an empty list)
                            // it does nothing.
                            if (_closeButton.IsMouseOver())
                            {
                                _closeButton.OnUse();
                            }
                            else if (_itemIndex >= 0 && _itemIndex < _menuItems.Count)
                            {
                                _menuItems[_itemIndex].Load();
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
                    // Gamepad presses mirror the arrow, Enter and Escape keys. Auto-repeats are
                    // ignored here too.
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
                        else if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                        {
                            if (_closeButton.IsMouseOver())
                            {
                                _closeButton.OnUse();
                            }
                            else if (_itemIndex >= 0 && _itemIndex < _menuItems.Count)
                            {
                                _menuItems[_itemIndex].Load();
                            }
                        }
                        else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                        {
                            _closeButton.OnUse();
                        }
                    }
                },
                ButtonLongPressedAction = (gamepadEvent) =>
                {
                    // A long press of X deletes the focused row, like the Delete key.
                    if (gamepadEvent.Button == GamepadButton.X && _itemIndex >= 0 && _itemIndex < _menuItems.Count)
                    {
                        DeleteItem(_menuItems[_itemIndex]);
                    }
                },
            };

            // On the first mouse movement, keyboard or gamepad focus is dropped so that hovering
            // takes over. Hide resets this adapter, so it fires again the next time the menu is
            // shown.
            MouseListener = new InitialMoveMouseAdapter(() =>
            {
                _itemIndex = -1;
                SelectItem(-1);
            });
            
            _arrowDown.MouseListener = new MouseAdapter()
            {
                MouseClickedAction = (evnt) =>
                {
                    NextItem();
                }
            };
            _arrowUp.MouseListener = new MouseAdapter()
            {
                MouseClickedAction = (evnt) =>
                {
                    PreviousItem();
                }
            };
            LoadNinepatch.MouseListener = new MouseAdapter()
            {
                MouseScrolledAction = (evnt) =>
                {
                    // A positive vertical wheel difference moves focus to the next row and a
                    // negative one to the previous row. The list scrolls through SelectItem.
                    if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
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
            };
                
            // touch
            
            TouchListener = new TouchAdapter()
            {
                TouchScrolledAction = (evnt) =>
                {
                    if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
                    {
                        // Touch drags scroll the list directly without moving focus. The
                        // difference is negated and divided by the UI scale.
                        Scroll(-evnt.ScrollVDiff / DisplayManager.Instance.UiScale);
                    }
                }
            };
        }
        
        /// <summary>
        /// Rebuilds the rows from storage every time the menu is shown, so deleted or new saves
        /// appear without rebuilding the menu.
        /// </summary>
        public override void Display()
        {

            // Lays the menu out against its parent first, so container sizes are current before
            // the rows are measured.
            Update(0);

            var loadItems = PersistenceManager.Instance.ListPojoByDate();

            _menuItems.Clear();
            LoadNinepatch.RemoveAllChildComponent();

            var count = 0;
            // Walks the stored list from its end. Row numbers count down from the total, which
            // includes hidden autosaves. Example: with five stored saves, the last two of them
            // hidden autosaves, the three rows shown are numbered 5, 4 and 3.
            for (var i = loadItems.Count - 1; i >= 0; i--)
            {
                var savepojo = loadItems[i];

                // Normal saves
                if (ShowAutosave || savepojo.AutosaveId == 0)
                {
                    _menuItems.Add(new LoadMenuItem(this, savepojo, loadItems.Count - count++));
                }
            }

            // the glitchy save
            if (_menuItems.Count > 0)
            {
                var glitchysave = new SavePojo();
                var timesaved   = new DateTime(1972, 4, 2, 4, 18, 0);

                glitchysave.Date    = timesaved.ToUnixTimeMilliseconds();
                glitchysave.GameId  = "g l i t c h 0 1";
                glitchysave.Map     = "";
                glitchysave.Name    = "";
                glitchysave.StoryId = "";
                glitchysave.MapPojo = null;

                // Clears audio, the map, interactives, persistence state and story state before
                // loading a fixed level, so nothing from the running game carries over.
                Action action = () =>
                {
                    SoundMusicComponent.Instance.StopAll(false);
                    LevelComponent.Instance.ResetCurrentMap();
                    InteractivesComponent.Instance.Reset();
                    PersistenceManager.Instance.ResetCurrentState();
                    StoryManager.Instance.CurrentStoryId = null;
                    StoryManager.Instance.GameId = "";
                    StoryManager.Instance.TimePlayed = 0;    
                    LevelComponent.Instance.LoadLevel("02_Glitch_Memory_Corridor", 5, 5, 0, 0, true, true, true);
                };

                _menuItems.Add(new LoadMenuItemFake(this, glitchysave, action, 0));
            }
            
            if (_menuItems.Count > 0)
            { 
                foreach (var loadItem in _menuItems)
                {
                    LoadNinepatch.AddChildComponent(loadItem);
                }

                // The first row's Y is the content height minus one row height, which puts the
                // first row at the container's top edge. Both bounds use the first row's height
                // for every row.
                _yTop     = LoadNinepatch.ContentItem.Height - _menuItems[0].Height;
                // _yBottom is the scroll value at which the last item reaches the bottom, plus a
                // small margin. With items 40 high, a padding of 1 and six items, it is 41 * 5 + 3
                // = 208. A list shorter than the area stays at the top.
                _yBottom  = Math.Max((_menuItems[0].Height + _itemPadding) * (_menuItems.Count - 1) + 3, _yTop);
                // Starts at the top. Scroll(0) places the rows and sets the arrows without moving
                // the list.
                _yScroll  = _yTop;

                Scroll(0);
                
                // select the first one if gamepad
                if (GamepadManager.Instance.HasGamepad) 
                {
                    // With a gamepad there is no pointer, so the first row gets focus straight
                    // away.
                    SelectItem(0);
                }
            }
            
            base.Display();
            // Input is enabled only after the base display. Hide and LoadMenuItem.Load turn it off
            // again.
            Inputable = true;
            _timeDisplayed = GameTimer.TotalMilliseconds;
            // The CRT effect stays on while the menu is shown; Hide switches effects off.
            UiComponent.Instance.SetEffectCrt();
        }

        /// <summary>
        /// Runs from Display and on each update. It stretches the menu to the parent, centres the
        /// background and the menu, and places the legend 6 units beyond the menu's Y edge. The OK
        /// pair goes at the menu's left, and the cancel pair is right-aligned with its text before
        /// its icon.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            Width  = ParentItem.Width;
            Height = ParentItem.Height;
            Y = 0;
            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;
            _backgroundImage.X = (Width  - _backgroundImage.Width) / 2;
            _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;
            _menu.X = (Width - _menu.Width) / 2;
            // The menu is offset from the true centre by its ninepatch's top inset.
            _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

            // gamepad legend
            var legendY = _menu.Y - _gamepadButtonOk.Height - 6;
            _gamepadButtonOk.X = _menu.X;
            _gamepadButtonOk.Y = legendY;
            _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width;
            _gamepadTextOk.Y = legendY + ((_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2);
            _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
            _gamepadButtonCancel.Y = legendY;
            _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
            _gamepadTextCancel.Y = _gamepadTextOk.Y;

            base.Update(elapsedMilliseconds);
        }
        
        /// <summary>
        /// Adds y to the offset, clamps the result to the range from _yTop to _yBottom, then places
        /// every row from it. Example: with _yTop 100, _yBottom 208 and _yScroll 190, Scroll(30)
        /// clamps to 208 and Scroll(-100) clamps to 100.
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

            // Each row sits below the previous one by its own height plus padding. Rows 40 high at
            // offset 100 land at 100, 59 and 18.
            y = _yScroll;
            foreach (var menuItem in _menuItems)
            {
                menuItem.Y = y;
                y -= menuItem.Height + _itemPadding;
            }

            // Each arrow shows unless the offset is already at the bound in its direction.
            _arrowUp.Visible = !(_yScroll == _yTop);
            _arrowDown.Visible = !(_yScroll == _yBottom);
        }
        
        /// <summary>
        /// Any index outside the list, such as -1, clears the selection.
        /// </summary>
        public void SelectItem(int num)
        {
            if (num >= 0 && num < _menuItems.Count)
            {
                SelectItem(_menuItems[num]);
            }
            else
            {
                SelectItem(null);
            }
        }
        
        /// <summary>
        /// Marks only loadItem as Selected and takes the entered state off the back button.
        /// _itemIndex becomes the row's position, or -1 for null or a row not in the list. With
        /// autoScroll, a row with Y under 0 is lifted until its Y is 0, or as far as _yBottom
        /// allows. A row above _yTop is lowered in steps of 29 until it is at or under _yTop. Mouse
        /// and touch pass false so that hovering never scrolls. Does nothing on an empty list.
        /// </summary>
        public void SelectItem(LoadMenuItem loadItem, bool autoScroll = true)
        {
            if(_menuItems.Count > 0)
            {
                foreach (var item in _menuItems)
                {
                    item.Selected = (item == loadItem);
                    _closeButton.OnExit();
                }
                _itemIndex = _menuItems.IndexOf(loadItem);

                if (autoScroll && loadItem != null)
                {
                    if (loadItem.Y < 0)
                    {
                        Scroll(-loadItem.Y);
                    }

                    while (loadItem.Y > _yTop)
                    {
                        Scroll(-29);
                    }
                }
            }
        }
        
        /// <summary>
        /// Moves focus one row back. While the back button reports the pointer over it, the index
        /// is first set past the end, so this step lands on the last row. From row 0, or from no
        /// focus, focus goes to the back button instead. With three rows, index 0 goes to the
        /// button, and from the button the next step lands on index 2.
        /// </summary>
        public void PreviousItem()
        {
            if(_menuItems.Count > 0)
            {
                if (_closeButton.IsMouseOver())
                {
                    _itemIndex = _menuItems.Count;
                }
                if (_itemIndex > 0)
                {
                    _itemIndex--;
                }
                else
                {
                    // Selecting the last row first scrolls the list to it. The selection is then
                    // cleared and the button entered.
                    SelectItem(_menuItems.Count-1);                
					SelectItem(-1);
					_closeButton.OnEnter();
                    return;
                }
                SelectItem(_itemIndex);                
            }
        }
        
        /// <summary>
        /// Moves focus one row forward and wraps through the back button. From the last row, or
        /// from index 0 while row 0 is not Selected (the starting state), focus goes to the button
        /// and _itemIndex becomes -1. From -1 the increment lands on row 0. With three rows: 0, 1,
        /// 2, button, 0.
        /// </summary>
        public void NextItem()
        {
            if(_menuItems.Count > 0)
            {
                if ((_itemIndex != 0 || _menuItems[0].Selected) && 
                    _itemIndex != _menuItems.Count-1
                ) {
                    SelectItem(++_itemIndex);
                }
                else
                { 
                    SelectItem(-1);
					_closeButton.OnEnter();
                    return;
                }
            }
        }
        
        /// <summary>
        /// Deletes the row's stored state, rebuilds the list, then puts focus back at the same
        /// position, clamped to the new last row. If focus was on index 4 and only four rows
        /// remain, focus moves to index 3. An empty list gives -1, which selects nothing.
        /// </summary>
        public void DeleteItem(LoadMenuItem itemToDelete)
        {
            var currentItem = _itemIndex;
            PersistenceManager.Instance.DeleteState(itemToDelete.StateName);
            // Display clears the rows and may reselect row 0, so the index is saved before this
            // call.
            Display();
            _itemIndex = currentItem;
            if (_itemIndex >= _menuItems.Count)
            {
                _itemIndex = _menuItems.Count - 1;
            }
            SelectItem(_itemIndex);
        }
        
        /// <summary>
        /// Undoes what Display turned on and rearms the first-move mouse handler.
        /// </summary>
        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            ((InitialMoveMouseAdapter)MouseListener).Reset();
            base.Hide();
        }


        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
        
        public Action CloseCallback
        {
            get => _closeCallback;
            set => this._closeCallback = value;
        }

        /// <summary>
        /// Read by Display and off by default, so autosaves stay hidden unless a caller sets this
        /// before the menu is shown.
        /// </summary>
        public bool ShowAutosave { get; set; } = false;


        /**
         * close button
         */

        private class InnerCloseButton : TextButton
        {
            private readonly LoadMenu _loadMenu;

            public InnerCloseButton(LoadMenu loadMenu, string id, NinepatchData buttonNormalNinepatchData,
                NinepatchData buttonHoverNinepatchData, string text, BitmapFontData bitmapFontData, Color normalTextColor, Color clickTextColor, int x,
                int y, int z, int width, int height) : base(id, buttonNormalNinepatchData,
                buttonHoverNinepatchData, text, bitmapFontData, normalTextColor, clickTextColor, x, y, z, width, height)
            {
                this._loadMenu = loadMenu;
            }

            public override void OnEnter()
            {
                // SelectItem also exits this button, so it must run before base.OnEnter; called
                // afterwards, it would undo the enter.
                _loadMenu.SelectItem(null);
                base.OnEnter();
            }
        }
    }
}
