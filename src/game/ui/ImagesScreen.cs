/*
 * Runs a full-screen gallery. Init fills in the title, the background and a list of ImageItem
 * entries from image names. Display puts those entries into the list box and resets scrolling, and
 * Update re-centres everything on the parent each frame. Keyboard, gamepad, wheel, arrow clicks
 * and touch all lead to PreviousItem, NextItem, Scroll and ShowImage. These share _itemIndex, the
 * entry highlights and the _yTop/_yBottom/_yScroll bounds. Opening an entry shows its texture over
 * a black cover without the CRT effect, and while it is shown the next non-repeated key, button or
 * tap only closes it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using game.common;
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
	/// <summary>
	/// Stays invisible until Display. Layout is taken from ParentItem, so the screen must have a
	/// parent before Display or Update runs.
	/// </summary>
	public class ImagesScreen : UiItem
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(ImagesScreen));
		
		private static readonly int DEFAULT_Z = 1;
		private static readonly int MENU_WIDTH = 280;
		private static readonly int MENU_HEIGHT = 196;

		/// <summary>
		/// Gap between the list box and the menu content edges, also used between the back button
		/// and the list and between the list and the title.
		/// </summary>
		private static int _contentPadding = 4;
		/// <summary>
		/// Gap between consecutive entries, used both when Scroll places items and when Display
		/// computes _yBottom.
		/// </summary>
		private static int _itemPadding = 1;

		protected internal readonly BitmapFontData simpleFont;
		protected readonly  BitmapFontData boldFont;

		protected internal readonly Ninepatch ContentNinepatch;

		private readonly Image _blackBackgroundImage;
		private readonly Image _backgroundImage;

		private readonly Ninepatch _menu;
		private readonly NinepatchData _menuNinepatchData;
		private readonly Image _arrowDown;
		private readonly Image _arrowUp;
		private readonly Ninepatch _title;
		private readonly Image _titleImage;
		private readonly Label _titleLabel;

		private readonly Image _blackForegroundImage;
		private Image _foregroundImage;
		private Texture _foregroundTexture;
		
		/// <summary>
		/// True between ShowImage and HideImage. While it is set, Update sizes the foreground image
		/// and every input handler only closes it.
		/// </summary>
		private bool _showingImage;

		private readonly TextButton _closeButton;

		private readonly Image _gamepadButtonOk;
		private readonly Label _gamepadTextOk;
		private readonly Image _gamepadButtonCancel;
		private readonly Label _gamepadTextCancel;

		private ulong _timeDisplayed;
		/// <summary>
		/// Index of the highlighted entry, or -1 when none is highlighted, because SelectItem
		/// stores IndexOf, which gives -1 for null.
		/// </summary>
		private int _itemIndex;

		private readonly List<ImageItem> _items = new List<ImageItem>();

		/// <summary>
		/// _yTop is the first entry's Y at the start of the list, _yBottom its largest allowed Y,
		/// and _yScroll its current Y, which Scroll keeps between the two.
		/// </summary>
		private int _yTop;
		private int _yBottom;
		private int _yScroll;

		/// <summary>
		/// Passed to InputComponent.FreezeInput each time a shown image is closed.
		/// </summary>
		private readonly int _timeInput = 100;

		public ImagesScreen() : base("menu-container", 0, 0, DEFAULT_Z, 1000, 1000, 1, false)
		{
			Visible = false;

			var data = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
			var dataPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
			var dataBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

			simpleFont = BitmapFontsManager.Instance.GetFont();
			boldFont = BitmapFontsManager.Instance.GetBoldFont();

			_blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DEFAULT_Z);
			_blackBackgroundImage.ColorSet(Color.Black);
			AddChildComponent(_blackBackgroundImage);

			_backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DEFAULT_Z);
			AddChildComponent(_backgroundImage);
			
			// menu
			_menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
			_menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DEFAULT_Z, MENU_WIDTH, MENU_HEIGHT);
			AddChildComponent(_menu);

			var titleMargin = 2;
			var closeText = "<   " + TextManager.Instance.GetText("button.back");
			var fakeLabel = new Label("dummy", simpleFont, closeText);
			// fakeLabel only measures the text. The button is titleMargin * 4 wider than the label
			// and one font line plus the pink ninepatch insets tall.
			_closeButton = new TextButton("back", dataPink, dataBlue, closeText, simpleFont, Color.White, Blue, 0, 0, 0, fakeLabel.Width + titleMargin * 4, simpleFont.UiHeight + dataPink.InsetBottom + dataPink.InsetTop);
			_closeButton.Callback = () =>
			{
				UiComponent.Instance.ShowExtrasMenu();
			};

			_menu.AddChildComponent(_closeButton);
			
			// create the image list group
			var listWidth = _menu.ContentItem.Width - _contentPadding * 2;
			var listX = _contentPadding;
			var listHeight = 146;
			var listY = _contentPadding + _closeButton.Height/2;
			// Together with the two half heights this gives listY = padding + button Y + button
			// height, so the list box starts one padding past the back button.
			listY += _closeButton.Y + _closeButton.Height / 2;
			ContentNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), listX, listY, DEFAULT_Z, listWidth, listHeight);
			_menu.AddChildComponent(ContentNinepatch);
			
			_arrowDown = new Image("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DEFAULT_Z);
			_menu.AddChildComponent(_arrowDown);
			// Both arrows are centred horizontally on the list box, each on one of its horizontal
			// edges, and stay hidden until Scroll decides whether they are needed.
			_arrowDown.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
			_arrowDown.Y = ContentNinepatch.Y - _arrowDown.Height/2;
			_arrowDown.UpdateGeometry();
			_arrowDown.Visible = false;
			
			_arrowUp = new Image("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DEFAULT_Z);
			_menu.AddChildComponent(_arrowUp);
			_arrowUp.X = (ContentNinepatch.Width - _arrowDown.Width)  / 2;
			_arrowUp.Y = ContentNinepatch.Y + ContentNinepatch.Height - _arrowDown.Height/2;
			_arrowUp.UpdateGeometry();
			_arrowUp.Visible = false;
			
			// Gift title
			_titleLabel = new Label("title-text", boldFont, TextManager.Instance.GetText("button.extras").ToUpperInvariant(), 0, 0, 0);
			_titleLabel.ColorSet(Blue);

			_titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_menu"), 0, 0, 0);

			// Example: a 16-wide icon and a 60-wide label give 16 + 60 + 12 + 6 = 94. Init repeats
			// this formula when the name changes.
			var titleWidth = _titleImage.Width + _titleLabel.Width + 3 * 4 + 3 * titleMargin;
			var titleHeight = _titleImage.Height + data.InsetTop + data.InsetBottom;
			_title = new Ninepatch("title-container", data, 0, 0, 0, titleWidth, titleHeight);
			_title.X = 0;
			_title.Y = ContentNinepatch.Y + ContentNinepatch.Height + _contentPadding;
			_menu.AddChildComponent(_title);

			_title.AddChildComponent(_titleLabel);
			_title.AddChildComponent(_titleImage);

			var titlePadding = _titleImage.Width + titleMargin * 2;
			// Centres the label in the space right of the icon. With the numbers above,
			// titlePadding is 20 and X = 20 + (74 - 60) / 2 = 27.
			_titleLabel.X = titlePadding + ((_title.Width - titlePadding) - _titleLabel.Width) / 2;
			_titleLabel.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
			_titleImage.X = titleMargin;
			_titleImage.Y = 0;

			var gamepadLegendFont = BitmapFontsManager.Instance.GetFont();
			_gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
			AddChildComponent(_gamepadButtonOk);
			_gamepadTextOk = new Label("legend_ok_text", gamepadLegendFont, " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
			_gamepadTextOk.ColorSet(LegendTextColor);
			_gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
			AddChildComponent(_gamepadTextOk);

			_gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
			AddChildComponent(_gamepadButtonCancel);
			_gamepadTextCancel = new Label("legend_cancel_text", gamepadLegendFont, TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
			_gamepadTextCancel.ColorSet(LegendTextColor);
			_gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
			AddChildComponent(_gamepadTextCancel);

			// Legend visibility is decided once here, from whether a gamepad is present when the
			// screen is built.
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

			_blackForegroundImage = new Image("black-foreground", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DEFAULT_Z);
			_blackForegroundImage.ColorSet(Color.Black);
			_blackForegroundImage.Visible = false;
			AddChildComponent(_blackForegroundImage);

			var soundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
			var soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
			_closeButton.SoundHover = soundHover;
			_closeButton.SoundUse = soundUse;

			KeyListener = new KeyAdapter
			{
				KeyPressedAction = (e) => 
				{
					Logger.Trace("receiving key : {0}", e);
					if (!e.AutoRepeat)
					{
						// While an image is shown, the press only closes it and is not marked
						// consumed, so no navigation happens on the same press.
						if (_showingImage)
						{
							HideImage();
							return;
						}
						
						if (e.Key == Keys.Escape)
						{
							_closeButton.OnUse();
							e.Consumed = true;
						}
						else if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
						{
							PreviousItem();
							e.Consumed = true;
						}
						else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
						{
							NextItem();
							e.Consumed = true;
						}
						else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter || e.Key == Keys.Space)
						{
							// If the back button is highlighted, confirm uses it. Otherwise the
							// current entry opens, and ShowImage ignores an _itemIndex of -1.
							if (_closeButton.IsMouseOver())
							{
								_closeButton.OnUse();
							}
							else
							{
								ShowImage(_itemIndex);
							} 
							e.Consumed = true;
						}
					}
				}
			};
			
			GamepadListener = new GamepadAdapter
			{
				ButtonPressedAction = (gamepadEvent) =>
				{
					Logger.Trace("receiving button : {0}", gamepadEvent);
					if (!gamepadEvent.AutoRepeat)
					{
						if (_showingImage)
						{
							HideImage();
							return;
						}
						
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
							else
							{
								ShowImage(_itemIndex);
							}
						}
						else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
						{
							_closeButton.OnUse();
						}
					}
				}
			};
			
			// The adapter's callback clears the index and every entry highlight. Hide resets the
			// adapter so it can fire again on the next showing.
			MouseListener = new InitialMoveMouseAdapter(() =>
			{
				_itemIndex = -1;
				SelectItem(-1);
			});

			_arrowDown.MouseListener = new MouseAdapter
			{
				MouseClickedAction = (evnt) => 
				{
					NextItem();
				}
			};
			
			_arrowUp.MouseListener = new MouseAdapter
			{
				MouseClickedAction = (evnt) => 
				{
					PreviousItem();
				}
			};
			
			ContentNinepatch.MouseListener = new MouseAdapter
			{
				MouseScrolledAction = (evnt) =>
				{
					// Wheel steps move the highlight one entry at a time, positive to the next and
					// negative to the previous, instead of scrolling freely.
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

			TouchListener = new TouchAdapter
			{
				TouchScrolledAction = (evnt) =>
				{
					if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
					{
						// Touch drags do scroll freely: the vertical difference is divided by the
						// UI scale and negated before Scroll clamps it.
						Scroll(-evnt.ScrollVDiff / DisplayManager.Instance.UiScale);
					}
				},

				TouchTappedAction = (evnt) =>
				{
					if (_showingImage)
					{
						// Closing is queued on the game loop rather than run inside the touch
						// callback.
						MonogameComponent.GAME.QueueAction(HideImage);	
					}
				}
			};
		}

		public override void Display()
		{
			// Lays out every child from the parent size before the list is refilled.
			Update(0);
			
			base.Display();

			// load on contents in a different place to override "Update" properly
			ContentNinepatch.RemoveAllChildComponent();

			// Entries are re-added on every Display, so a list from a new Init shows the next
			// time. With no entries, the bounds and scroll keep their old values.
			if (_items.Count > 0)
			{
				foreach (var item in _items)
				{
					ContentNinepatch.AddChildComponent(item);
				}

				// Puts the first entry flush with the top of the content area: a 130-high area and
				// 30-high entries give 100.
				_yTop = ContentNinepatch.ContentItem.Height - _items[0].Height;
				// Lower scroll bound, derived from the first item's height: with 30 px items, 1 px
				// padding and 5 items it is 31 * 4 + 3 = 127. Items of differing height would make
				// this bound inaccurate. A list shorter than the area stays at the top.
				_yBottom = Math.Max((_items[0].Height + _itemPadding) * (_items.Count - 1) + 3, _yTop);
				// Each showing starts at the first entry. Scroll(0) only places the items and sets
				// the arrows.
				_yScroll = _yTop;
				Scroll(0);

				if (GamepadManager.Instance.HasGamepad)
				{
					SelectItem(0);
				}
			}
			
			// avoid a second 'Update'
			base.Display();
			Inputable = true;
			_timeDisplayed = GameTimer.TotalMilliseconds;
			UiComponent.Instance.SetEffectCrt();
		}

		public override void Update(int elapsedMilliseconds)
		{
			// The screen always fills its parent, so ParentItem must be set before the first
			// Update.
			Width = ParentItem.Width;
			Height = ParentItem.Height;
			X = 0;
			Y = 0;

			_blackBackgroundImage.X = 0;
			_blackBackgroundImage.Y = 0;
			_blackBackgroundImage.Width = Width;
			_blackBackgroundImage.Height = Height;
			
			_backgroundImage.X = (Width - _backgroundImage.Width)/2;
			_backgroundImage.Y = (Height - _backgroundImage.Height)/2;

			// put it in the middle of the screen
			_menu.X = (Width - _menu.Width) / 2;
			_menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop + 8;

			var gamepadX = _menu.X;
			// The legends are offset from the menu's Y by the button height plus 6. OK sits at the
			// menu's left edge with its text after it, Cancel at the right edge with its text
			// before it, and both texts are centred on the button height.
			var gamepadY = _menu.Y - _gamepadButtonOk.Height - 6;
			_gamepadButtonOk.X = gamepadX;
			_gamepadButtonOk.Y = gamepadY;
			_gamepadTextOk.X = gamepadX + _gamepadButtonOk.Width;
			_gamepadTextOk.Y = gamepadY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

			_gamepadButtonCancel.X = gamepadX + _menu.Width - _gamepadButtonCancel.Width;
			_gamepadButtonCancel.Y = gamepadY;
			_gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
			_gamepadTextCancel.Y = _gamepadTextOk.Y;
			
			_blackForegroundImage.X = 0;
			_blackForegroundImage.Y = 0;
			_blackForegroundImage.Width = Width;
			_blackForegroundImage.Height = Height;

			if (_showingImage)
			{
				// image must be the biggest possible, but not more than 95%
				var zw = (1.0f * Width * 0.95f) / _foregroundTexture.Width;
				var zh = (1.0f * Height * 0.95f) / _foregroundTexture.Height;
				// Takes the smaller fit, then caps it at 0.95, so images shrink to fit but are
				// never drawn above 95% of native size. Example: a 2000x1000 texture on a 1000x600
				// screen gives zw 0.475 and zh 0.57. So z is 0.475 and the image is 950x475 at
				// (25, 62).
				var z = zw < zh ? zw : zh;
				if (z > 0.95)
				{
					z = 0.95f;
				}

				_foregroundImage.Width = (int) (_foregroundTexture.Width * z);
				_foregroundImage.Height= (int) (_foregroundTexture.Height * z);
				_foregroundImage.X = (Width - _foregroundImage.Width)/2; 
				_foregroundImage.Y = (Height - _foregroundImage.Height)/2;
			}

			base.Update(elapsedMilliseconds);
		}

		private void ResetScroll()
		{
			// Any large negative step clamps to _yTop, which returns the list to its first entry.
			Scroll(-100000);
		}
		
		/// <summary>
		/// Moves the first entry's Y by y, clamped to [_yTop, _yBottom], then places each following
		/// entry one item height plus _itemPadding lower. Example with _yTop 100, _yBottom 127 and
		/// 30-high entries: Scroll(40) from 100 clamps to 127, giving Y 127, 96, 65, 34 and 3 for
		/// five entries.
		/// </summary>
		private void Scroll(int y)
		{
			// change up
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
			foreach (var item in _items)
			{
				item.Y = y;
				y -= item.Height + _itemPadding;
			}
			
			// The up arrow shows whenever the list is off its start and the down arrow whenever it
			// is off its end. When _yTop equals _yBottom, neither shows.
			_arrowUp.Visible = _yScroll != _yTop;
			_arrowDown.Visible = _yScroll != _yBottom;
		}

		/// <summary>
		/// A negative Y scrolls by its magnitude, so an entry at -14 gives Scroll(14) and lands at
		/// 0. An entry still past _yTop then moves back by a fixed 29. Null does nothing.
		/// </summary>
		private void ScrollTo(ImageItem imageItem)
		{
			if (imageItem != null)
			{
				var diff = imageItem.Y;
				if (diff < 0)
				{
					Scroll(-diff);
				}
				if (imageItem.Y > _yTop)
				{
					Scroll(-29);
				}
			}
		}
		
		public void SelectItem(int num)
		{
			// Out-of-range numbers, including -1, clear every highlight by selecting null.
			if (num >= 0 && num < _items.Count)
			{
				SelectItem(_items[num]);
			}
			else
			{
				SelectItem((ImageItem)null);
			}
		}
		
		/// <summary>
		/// Highlights only the given entry, drops the back button's hover and records the entry's
		/// index. Index 0 resets the scroll; other entries are scrolled into view. With an empty
		/// list nothing changes, not even the back button or _itemIndex.
		/// </summary>
		public void SelectItem(ImageItem imageItem, bool autoScroll = true) 
		{
			if (_items.Count > 0)
			{
				foreach (var item in _items)
				{
					item.Selected = item == imageItem;
				}

				_closeButton.OnExit();
				
				// store index
				_itemIndex = _items.IndexOf(imageItem);
				
				if (autoScroll)
				{
					if (_itemIndex == 0)
					{
						ResetScroll();
					}
					else
					{
						ScrollTo(imageItem);
					}
				}
			}
		}

		/// <summary>
		/// From the back button this wraps to the last entry; from any entry past the first it
		/// steps back one.
		/// </summary>
		public void PreviousItem()
		{
			if (_items.Count > 0)
			{
				if (_closeButton.IsMouseOver())
				{
					_itemIndex = _items.Count - 1;
					SelectItem(_itemIndex);
				}
				else if (_itemIndex > 0)
				{
					SelectItem(--_itemIndex);
				}
				else
				{
					// Moving up from the first item (or from no selection) passes focus to the back
					// button and clears the list selection.
					SelectItem(-1);
					// Must come after SelectItem, whose OnExit call on the back button would
					// otherwise undo this.
					_closeButton.OnEnter();
				}
			}
		}
		
		/// <summary>
		/// From the back button this goes to the first entry. From -1 it also goes to the first,
		/// since ++ gives 0. From the last entry it wraps to the first instead of moving to the
		/// back button.
		/// </summary>
		public void NextItem()
		{
			if (_items.Count > 0)
			{
				if (_closeButton.IsMouseOver())
				{
					_itemIndex = 0;
					SelectItem(_itemIndex);
				}
				else if (_itemIndex != _items.Count - 1)
				{
					SelectItem(++_itemIndex);
				}
				else
				{
					SelectItem(0);
				}
			}
		}

		/// <summary>
		/// Null names, or textures that are not found, keep the current icon and background. images
		/// must not be null. Each name becomes one entry, numbered from 0 in list order, and
		/// Display places them.
		/// </summary>
		public void Init(string name, string icon, string background, List<string> images)
		{
			if (icon != null)
			{
				var texture = TextureManager.Instance.GetTexture(icon);
				if (texture != null)
				{
					_titleImage.Texture = texture;
				}
			}

			if (name != null)
			{
				_titleLabel.Text = TextManager.Instance.GetText(name).ToUpperInvariant();
				_titleLabel.Update();
				// Equals the constructor's formula, since 3 * titleMargin with titleMargin 2 is
				// the same 6.
				var titleWidth = _titleImage.Width + _titleLabel.Width + 3 * 4 + 2 * 3;
				_title.Width = titleWidth;
				_title.UpdateGeometry();
			}
			
			if (background != null)
			{
				var bg = TextureManager.Instance.GetTexture(background);
				if (bg != null)
				{
					_backgroundImage.Texture = bg;
				}
			}

			_items.ForEach(item => _menu.RemoveChildComponent(item));
			_items.Clear();
			
			var i = 0;
			foreach (var image in images)
			{
				_items.Add(new ImageItem(this, image, i++));	
			}

			_menu.AddChildComponent(_closeButton);
		}
		
		private void ShowImage(int imageIndex)
		{
			// Indices outside the list are ignored, so confirming with no highlight (-1) opens
			// nothing.
			if (imageIndex >= 0 && imageIndex < _items.Count)
			{
				ShowImage(_items[imageIndex]);
			}
		}

		/// <summary>
		/// Loads the texture named by the entry and replaces any earlier foreground image with a
		/// new one. Its size and position are set by the next Update, once _showingImage is true.
		/// </summary>
		protected internal void ShowImage(ImageItem image)
		{
			// no fancy crr behing
			UiComponent.Instance.SetEffectNone();
			
			_blackForegroundImage.Visible = true;
			if (_foregroundImage != null)
			{
				RemoveChildComponent(_foregroundImage);
			}

			_foregroundTexture = TextureManager.Instance.GetTexture(image.Name);
			_foregroundImage = new Image("foreground", _foregroundTexture, 0, 0, DEFAULT_Z);
			AddChildComponent(_foregroundImage);

			_showingImage = true;
		}
		
		/// <summary>
		/// Needs an earlier ShowImage, since it hides _foregroundImage. The image stays a child
		/// until the next ShowImage removes it.
		/// </summary>
		protected internal void HideImage()
		{
			// crt again!
			UiComponent.Instance.SetEffectCrt();

			_foregroundImage.Visible = false;
			_blackForegroundImage.Visible = false;
			
			_showingImage = false;
			InputComponent.Instance.FreezeInput(_timeInput);
			_timeDisplayed = GameTimer.TotalMilliseconds;
		}

		public override void Hide()
		{
			// MouseListener must still be the InitialMoveMouseAdapter set in the constructor, or
			// the cast below throws.
			Inputable = false;
			UiComponent.Instance.SetEffectNone();
			((InitialMoveMouseAdapter) MouseListener).Reset();

			base.Hide();
		}

		public bool ShowingImage => _showingImage;

		public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
	}

	public partial class ImageItem : Ninepatch
	{
		private static readonly int CONTENT_PADDING = 2;
		
		private string _name;
		private int _index;

		private bool _selected;

		public string Name => _name;

		/// <summary>
		/// The setter acts only on a change. Becoming selected recolours the entry and plays the
		/// switch sound; becoming unselected restores pink. Re-selecting the same entry stays
		/// silent.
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
						SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"));
					}
					else
					{
						ColorSet(Pink);							
					}
				}
			}
		}
	}
}
