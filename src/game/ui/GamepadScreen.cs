/*
 * Shows a controls reference for the gamepad: a picture of the pad with localized labels placed
 * around it at fixed pixel offsets. The picture sits inside a blue panel with a title and a back
 * button, over a black backdrop and a centred background. The constructor builds all items once,
 * and Update recentres them against the parent's size and places each label relative to the pad
 * picture. Any non-repeated key or pad press closes the screen, as does the back button, by
 * calling CloseCallback when set and otherwise returning to the in-game menu. Display lays out,
 * enables input and the CRT effect, and lists gamepads; Hide turns input and the effect off.
 */
using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.text;
using game.texture;

using System;

namespace game.ui
{
	public class GamepadScreen : UiItem
	{
		private static readonly int DefaultZ = 1;

		/// <summary>
		/// Fixed panel size; Update only moves the panel, never resizes it.
		/// </summary>
		private static readonly int MenuWidth = 340;
		private static readonly int MenuHeight = 180;

		private static readonly int ButtonWidth = 160;
		private static readonly int ButtonSeparate = 2;
		/// <summary>
		/// Inset from the panel's edge for the back button and the title; both use it plus one
		/// pixel.
		/// </summary>
		private static int _contentPadding = 4;

		private readonly BitmapFontData _simpleFont;
		private readonly BitmapFontData _boldFont;
		private readonly Image _blackBackgroundImage;
		private readonly Image _backgroundImage;
		
		/// <summary>
		/// Set by callers through CloseCallback; while null, every close goes to ShowInGameMenu.
		/// </summary>
		private Action? _closeCallback;

		private readonly Ninepatch _menu;
		private readonly NinepatchData _menuNinepatchData;
		private readonly Image _gamepadImage;
		private readonly BitmapText _buttonLbText;
		private readonly BitmapText _buttonRbText;
		private readonly BitmapText _analogText;
		private readonly BitmapText _buttonAText;
		private readonly BitmapText _buttonBText;
		private readonly BitmapText _buttonStartText;
		private readonly BitmapText _buttonSelectText;
		private readonly BitmapText _buttonYText;
		private readonly BitmapText _buttonXText;

		private readonly Ninepatch _title;

		private readonly TextButton _closeButton;

		private readonly int _timeInput = 100;
		private readonly Image _gamepadButtonOk;
		private readonly Label _gamepadTextOk;
		private readonly Image _gamepadButtonCancel;
		private readonly Label _gamepadTextCancel;

		public GamepadScreen() : base("gamepad-container", 0, 0, DefaultZ, 1000, 1000)
		{
			Visible = false;

			NinepatchData boxWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
			NinepatchData boxPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
			NinepatchData boxBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

			_simpleFont = BitmapFontsManager.Instance.GetFont();
			_boldFont = BitmapFontsManager.Instance.GetBoldFont();

			_blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
			_blackBackgroundImage.ColorSet(Microsoft.Xna.Framework.Color.Black);
			AddChildComponent(_blackBackgroundImage);

			_backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0, DefaultZ);
			AddChildComponent(_backgroundImage);

			BitmapFontData simpleFont = BitmapFontsManager.Instance.GetFont();

			// Menu
			_menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
			_menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, MenuWidth, MenuHeight);
			AddChildComponent(_menu);

			const int TITLE_PADDING = 2;

			string backButtonText = "<   " + TextManager.Instance.GetText("button.back");
			var dummyLabel = new Label("dummy", _simpleFont, backButtonText, 0, 0);
			// The back button's width is its text width plus 8 pixels, and its height fits one
			// line inside the pink box. It sits at X 5, Y 0 in the panel.
			_closeButton = new TextButton("back", boxPink, boxBlue, backButtonText, _simpleFont, Microsoft.Xna.Framework.Color.White, UiItem.Blue, _contentPadding + 1, 0, 0, dummyLabel.Width + TITLE_PADDING * 4, _simpleFont.UiHeight + boxPink.InsetBottom + boxPink.InsetTop);
			_closeButton.Callback = () =>
			{
				// Without a CloseCallback the back button, like key and pad presses, falls back to
				// the in-game menu.
				if (CloseCallback != null)
				{
					CloseCallback();
				}
				else
				{
					UiComponent.Instance.ShowInGameMenu();
				}
			};
			_menu.AddChildComponent(_closeButton);

			float zoomFactor = 1.0f;
			// The texture is taken from GamepadManager once, at construction, and drawn at zoom 1.
			_gamepadImage = new Image("gamepad", GamepadManager.Instance.GetGamepadTexture(), 0, 0, 0, zoomFactor);
			AddChildComponent(_gamepadImage);

			// Labels left of the pad are right-aligned so their text ends near it; the start label
			// below is centred on its anchor.
			_buttonLbText = new BitmapText("previous-text", simpleFont, TextManager.Instance.GetText("legend.gamepad.previousItem"), 0, 0, 0, 70, 200);
			_buttonLbText.SetAlignRight();
			AddChildComponent(_buttonLbText);

			_buttonRbText = new BitmapText("next-text", simpleFont, TextManager.Instance.GetText("legend.gamepad.nextItem"), 0, 0, 0, 70, 200);
			AddChildComponent(_buttonRbText);

			_analogText = new BitmapText("move-text", simpleFont, TextManager.Instance.GetText("legend.gamepad.move"), 0, 0, 0, 70, 200);
			_analogText.SetAlignRight();
			AddChildComponent(_analogText);

			string textButtonA = "legend.gamepad.interact";
			string textButtonB = "legend.gamepad.back";

			// When IsSwitch is true, the A and B labels swap texts.
			if (GamepadManager.Instance.IsSwitch)
			{
				textButtonA = "legend.gamepad.back";
				textButtonB = "legend.gamepad.interact";
			}

			_buttonAText = new BitmapText("interact-text", simpleFont, TextManager.Instance.GetText(textButtonA), 0, 0, 0, 70, 200);
			AddChildComponent(_buttonAText);

			_buttonBText = new BitmapText("reload-text", simpleFont, TextManager.Instance.GetText(textButtonB), 0, 0, 0, 70, 200);
			AddChildComponent(_buttonBText);

			_buttonStartText = new BitmapText("menu-text", simpleFont, TextManager.Instance.GetText("legend.gamepad.menu"), 0, 0, 0, 70, 200);
			_buttonStartText.SetAlignCenter();
			AddChildComponent(_buttonStartText);

			_buttonSelectText = new BitmapText("inventory-text", simpleFont, TextManager.Instance.GetText("legend.gamepad.inventory"), 0, 0, 0, 60, 200);
			_buttonSelectText.SetAlignRight();
			AddChildComponent(_buttonSelectText);

			// The Y label shows the same inventory text as the select label.
			_buttonYText = new BitmapText("inv2-text", simpleFont, TextManager.Instance.GetText("legend.gamepad.inventory"), 0, 0, 0, 70, 200);
			AddChildComponent(_buttonYText);

			_buttonXText = new BitmapText("run-text", simpleFont, TextManager.Instance.GetText("legend.gamepad.run"), 0, 0, 0, 70, 200);
			AddChildComponent(_buttonXText);

			// Title
			var titleText = new Label("title-text", _boldFont, TextManager.Instance.GetText("text.options.controls.pad").ToUpperInvariant(), 0, 0);
			titleText.ColorSet(UiItem.Blue);
			Image titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_options"), 0, 0, 0);
			int titleContainerWidth = titleImage.Width + titleText.Width + 12 + (TITLE_PADDING * 3);
			int titleContainerHeight = titleImage.Height + boxWhite.InsetTop + boxWhite.InsetBottom;
			_title = new Ninepatch("title-container", boxWhite, 0, 0, 0, titleContainerWidth, titleContainerHeight);
			_title.X = _contentPadding + 1;
			// The title sits at the far end of the panel's content area from the back button,
			// which keeps Y 0.
			_title.Y = _menu.ContentItem.Height - _title.Height;
			_menu.AddChildComponent(_title);
			_title.AddChildComponent(titleText);
			_title.AddChildComponent(titleImage);
			int titleImageWidth = titleImage.Width + (TITLE_PADDING * 2);
			// Centres the text in the space to the right of the padded icon, as in the extras menu
			// title.
			titleText.X = titleImageWidth + (_title.Width - titleImageWidth - titleText.Width) / 2;
			titleText.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
			titleImage.X = TITLE_PADDING;
			titleImage.Y = 0;

			BitmapFontData bitmapFontSimple = BitmapFontsManager.Instance.GetFont();
			_gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
			AddChildComponent(_gamepadButtonOk);
			_gamepadTextOk = new Label("legend_ok_text", bitmapFontSimple, " : " + TextManager.Instance.GetText("button.select"), 0, 0);
			_gamepadTextOk.ColorSet(UiItem.LegendTextColor);
			_gamepadTextOk.SetShadow(UiItem.LegendTextShadowColor);
			AddChildComponent(_gamepadTextOk);

			_gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
			AddChildComponent(_gamepadButtonCancel);
			_gamepadTextCancel = new Label("legend_cancel_text", bitmapFontSimple, TextManager.Instance.GetText("button.back") + " : ", 0, 0);
			_gamepadTextCancel.ColorSet(UiItem.LegendTextColor);
			_gamepadTextCancel.SetShadow(UiItem.LegendTextShadowColor);
			AddChildComponent(_gamepadTextCancel);

			// The OK legend stays hidden either way; only the cancel legend depends on a gamepad
			// being present at construction.
			if (GamepadManager.Instance.HasGamepad)
			{
				_gamepadButtonOk.Visible = false;
				_gamepadTextOk.Visible = false;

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

			KeyListener = new KeyAdapter()
			{
				KeyPressedAction = e =>
				{
					// Every non-repeated key closes the screen, whichever key it is, and the event
					// is not marked consumed.
					if (!e.AutoRepeat)
					{
						if (_closeCallback != null)
						{
							_closeCallback();
						} else
						{
							UiComponent.Instance.ShowInGameMenu();
						}
					}
				}
			};

			GamepadListener = new GamepadAdapter()
			{
				ButtonPressedAction = gamepadEvent =>
				{
					// Every non-repeated pad button closes the screen the same way, without
					// checking which button it was.
					if (!gamepadEvent.AutoRepeat)
					{
						if (_closeCallback != null)
						{
							_closeCallback();
						}
						else
						{
							UiComponent.Instance.ShowInGameMenu();
						}
					}
				}
			};
		}

		public override void Display()
		{
			Update(0);
			base.Display();
			Inputable = true;
			UiComponent.Instance.SetEffectCrt();
			// Runs after input is enabled; the legends' visibility is not recomputed here.
			GamepadManager.Instance.ListGamepads(true);
		}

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

			_menu.X = (Width - _menu.Width) / 2;
			// Centred, then shifted by the container's top inset in the opposite direction to the
			// extras menu's offset.
			_menu.Y = (Height - _menu.Height) / 2 - _menuNinepatchData.InsetTop;

			// The pad picture is centred and moved 10 pixels left. For example, with a parent
			// width of 640 and a picture width of 200: X = (640 - 200) / 2 - 10 = 210.
			int gamepadX = (Width - _gamepadImage.Width) / 2 - 10;
			int gamepadY = (Height - _gamepadImage.Height) / 2;
			_gamepadImage.X = gamepadX;
			_gamepadImage.Y = gamepadY;
			// From here on, gamepadY is the picture's far edge (Y plus height). Every label Y
			// below is that edge minus a fixed offset, so the offsets are tied to this picture's
			// size at zoom 1.
			gamepadY += _gamepadImage.Height;

			// Left labels end 5 pixels before the picture, and right labels start 5 pixels after
			// it.
			_buttonLbText.X = gamepadX - _buttonLbText.Width - 5;
			_buttonLbText.Y = gamepadY;

			_buttonRbText.X = gamepadX + _gamepadImage.Width + 5;
			_buttonRbText.Y = gamepadY;

			_analogText.X = gamepadX - _analogText.Width - 5;
			_analogText.Y = gamepadY - 47;

			// The select text ends 55 pixels into the picture, the start text is centred on 85 and
			// the X text on 155.
			_buttonSelectText.X = gamepadX + 55 - _buttonSelectText.Width;
			_buttonSelectText.Y = gamepadY - 104;

			_buttonStartText.X = gamepadX + 85 - _buttonStartText.Width / 2;
			_buttonStartText.Y = gamepadY - 104;

			_buttonBText.X = gamepadX + 160;
			_buttonBText.Y = gamepadY - 65;

			_buttonAText.X = gamepadX + 155;
			_buttonAText.Y = gamepadY - 95;

			_buttonYText.X = gamepadX + _gamepadImage.Width + 5;
			_buttonYText.Y = gamepadY - 32;

			_buttonXText.X = gamepadX + 155 - _buttonXText.Width / 2;
			_buttonXText.Y = gamepadY - 115;

			// Gamepad legends positions depends on the menu
			int gamepadLegendsX = _menu.X;
			// Legends sit 2 pixels above the panel: the OK pair on its left edge, and the cancel
			// pair right-aligned with its text to the left of its icon.
			int gamepadLegendsY = _menu.Y - _gamepadButtonOk.Height - 2;

			_gamepadButtonOk.X = gamepadLegendsX;
			_gamepadButtonOk.Y = gamepadLegendsY;
			_gamepadTextOk.X = gamepadLegendsX + _gamepadButtonOk.Width;
			_gamepadTextOk.Y = gamepadLegendsY + ((_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2);

			gamepadLegendsX = _menu.X + _menu.Width;
			_gamepadButtonCancel.X = gamepadLegendsX - _gamepadButtonCancel.Width;
			_gamepadButtonCancel.Y = gamepadLegendsY;
			_gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
			_gamepadTextCancel.Y = _gamepadTextOk.Y;

			base.Update(elapsedMilliseconds);
		}

		public override void Hide()
		{
			Inputable = false;
			UiComponent.Instance.SetEffectNone();
			base.Hide();
		}

		public override TextureAtlas TextureAtlas
		{
			get
			{
				return UiComponent.UiAtlas;
			}
		}

		/// <summary>
		/// The back button and the key and pad handlers read this when they fire, so it can be set
		/// or changed after construction.
		/// </summary>
		public Action? CloseCallback { get => _closeCallback; set => _closeCallback = value; }
	}
}
