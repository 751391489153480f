/*
 * Builds and runs the extras menu. It draws a full-screen black backdrop with a centred background
 * picture and a ninepatch panel. The panel holds a stack of text buttons, a title box and a back
 * button, with gamepad legends above it. The constructor creates every item once, lays out the
 * stack and wires each button's callback to a UiComponent screen; Update then recentres the tree
 * against the parent's size. Keyboard, gamepad and mouse input share _buttons and
 * _indexSelectedButton: directions move the highlight with wrap-around, select uses the
 * highlighted button, and back fires the close button. Display lays out and enables input; Hide
 * switches input and the CRT effect off again.
 */
using Microsoft.Xna.Framework.Input;

using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using game.manager;

using System;
using System.Collections.Generic;
using System.Linq;

namespace game.ui
{
	public class ExtrasMenu : UiItem
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(ExtrasMenu));

		private static readonly int DefaultZ = 1;

		/// <summary>
		/// Starting width only; the constructor replaces _buttonWidth with a width measured from
		/// label text.
		/// </summary>
		private static readonly int ButtonWidth = 180;
		/// <summary>
		/// Gap in pixels between stacked buttons, also used before the title and above the gamepad
		/// legends in Update.
		/// </summary>
		private static readonly int ButtonSeparate = 4;

		private readonly Ninepatch _menu;
		private readonly NinepatchData _menuNinepatchData;
		private readonly Image _blackBackgroundImage;
		private readonly Image _backgroundImage;

		/// <summary>
		/// Navigation order for keys and pad: the menu buttons in insertion order, with the close
		/// button appended last. The achievements button is only in it when debug is on or the
		/// achievement screen is enabled.
		/// </summary>
		private readonly List<TextButton> _buttons = new List<TextButton>(8);
		/// <summary>
		/// -1 means nothing is highlighted; otherwise it is an index into _buttons. SelectButton
		/// keeps it matched to whichever button last got OnEnter.
		/// </summary>
		private int _indexSelectedButton = -1; // No button selected

		private readonly TextButton _achievementsButton;
		private readonly TextButton _videoclubButton;
		private readonly TextButton _cutscenesButton;
		private readonly TextButton _artButton;
		private readonly TextButton _ostButton;
		private readonly TextButton _creditsButton;
		private readonly TextButton _socialButton;

		private readonly Ninepatch _title;

		private readonly TextButton _closeButton;

		private readonly Image _gamepadButtonOk;
		private readonly Label _gamepadTextOk;
		private readonly Image _gamepadButtonCancel;
		private readonly Label _gamepadTextCancel;

		/// <summary>
		/// Overwritten in the constructor from the font height and the pink box insets; 18 only
		/// holds until then.
		/// </summary>
		private int _buttonHeight = 18;
		private int _buttonWidth = ButtonWidth;

		public ExtrasMenu() : base("menu-container", 0, 0, DefaultZ, 1000, 1000)
		{
			Visible = false;

			NinepatchData boxWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
			NinepatchData boxPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
			NinepatchData boxBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

			BitmapFontData buttonBitmapFontData = BitmapFontsManager.Instance.GetFont();
			BitmapFontData buttonBoldBitmapFontData = BitmapFontsManager.Instance.GetBoldFont();

			// Button height is the font's UI height plus the vertical insets of the pink button
			// ninepatch, so the text fits inside the frame.
			_buttonHeight = buttonBitmapFontData.UiHeight + (boxPink.InsetBottom + boxPink.InsetTop);
			_buttonWidth = ButtonWidth;

			// Only these four texts are measured, and the widest sets one width for every menu
			// button. Each Label is built only to read its pixel width.
			IEnumerable<Label> measuredLabels = new[] { "button.credits", "button.cutscenes", "button.videoclub", "button.exit" }
				.Select(txt => new Label("", buttonBitmapFontData, TextManager.Instance.GetText(txt), 0, 0));
			int maxButtonWidth = measuredLabels.Select(label => label.Width).Max();
			// Narrow texts get a flat 80 pixels with no padding; otherwise 40 pixels of padding
			// are added. For example, a widest label of 70 gives 80, and one of 100 gives 140.
			_buttonWidth = maxButtonWidth < 80 ? 80 : maxButtonWidth + 40;


			// The white box texture tinted black acts as a solid backdrop; Update stretches it
			// over the whole parent.
			_blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
			_blackBackgroundImage.ColorSet(Microsoft.Xna.Framework.Color.Black);
			AddChildComponent(_blackBackgroundImage);

			_backgroundImage = new Image("background", TextureManager.Instance.GetTexture("ui_start_background_extras"), 0, 0, DefaultZ);
			AddChildComponent(_backgroundImage);

			// Buttons
			_achievementsButton = new TextButton("ach", boxPink, boxBlue, TextManager.Instance.GetText("achievements.title"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
			// The button and its callback are always created, but the button only joins _buttons,
			// and so the panel and navigation, when debug mode is on or the achievement manager
			// allows the screen.
			if (Game.Debug || AchievementManager.Instance.DisplayScreen())
			{
				_buttons.Add(_achievementsButton);
			}
			
			_achievementsButton.Callback = () =>
			{
				// The action passed along calls ShowExtrasMenu, giving the achievements screen a
				// way back to this menu.
				UiComponent.Instance.ShowAchievementScreen(() => UiComponent.Instance.ShowExtrasMenu());
			};

			_videoclubButton = new TextButton("video", boxPink, boxBlue, TextManager.Instance.GetText("button.videoclub"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
			_buttons.Add(_videoclubButton);

			_videoclubButton.Callback = () =>
			{
				// The videos screen gets a title key, an icon, a background and a fixed list of
				// entry names; the cutscenes button below uses the same call with its own list.
				UiComponent.Instance.ShowVideosScreen("button.videoclub", "ui_ico_videoclub", "ui_start_background_videoclub", new List<string>{"Tape_01", "Tape_02", "Tape_03", "Tape_04", "Tape_05", "Tape_06", "Tape_07", "Tape_08", "Tape_09", "Tape_10", "Tape_losttape1", "Tape_losttape2", "Tape_losttape3", "mirror_crests"});
			};

			_cutscenesButton = new TextButton("cut", boxPink, boxBlue, TextManager.Instance.GetText("button.cutscenes"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
			_buttons.Add(_cutscenesButton);

			_cutscenesButton.Callback = () =>
			{
				UiComponent.Instance.ShowVideosScreen("button.cutscenes", "ui_ico_cutscenes", "ui_start_background_cutscenes", new List<string>{"cutscene_01", "cutscene_02", "cutscene_03_atia", "cutscene_04_cave", "cutscene_05_awakes", "cutscene_06_buildings", "cutscene_07_back", "cutscene_08_dream", "cutscene_09_poison", "cutscene_10_reborn", "cutscene_11_goodbye", "cutscene_12_boss", "cutscene_13_chapman"});
			};

			_artButton = new TextButton("art", boxPink, boxBlue, TextManager.Instance.GetText("button.gallery"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
			_buttons.Add(_artButton);
			// Gallery contents are collected once, here: every loaded texture whose name starts
			// with art_, sorted with the default string comparer. Textures loaded later are not in
			// the captured list.
			List<string> artList = TextureManager.Instance.GetTextures().Select(texture => texture.Name).Where(name => name.StartsWith("art_")).ToList();
			if (artList.Count > 0) // Sort only if there are textures to sort
			{
				artList.Sort();
			}
			_artButton.Callback = () =>
			{
				UiComponent.Instance.ShowImagesScreen("button.gallery", "ui_ico_gallery", "ui_start_background_02", artList);
			};

			_ostButton = new TextButton("ost", boxPink, boxBlue, TextManager.Instance.GetText("button.ost"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
			_buttons.Add(_ostButton);

			_ostButton.Callback = () =>
			{
				UiComponent.Instance.ShowOstScreen();
			};

			_creditsButton = new TextButton("credits", boxPink, boxBlue, TextManager.Instance.GetText("button.credits"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
			_buttons.Add(_creditsButton);

			_creditsButton.Callback = () =>
			{
				UiComponent.Instance.ShowCreditsScreen();
			};

			_socialButton = new TextButton("social", boxPink, boxBlue, TextManager.Instance.GetText("button.social"), buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Pink, 0, 0, 0, _buttonWidth, _buttonHeight);
			_buttons.Add(_socialButton);

			_socialButton.Callback = () =>
			{
				// As with achievements, the link screen is handed an action that reopens this
				// menu.
				UiComponent.Instance.ShowLinkScreen(() => UiComponent.Instance.ShowExtrasMenu());
			};

			// Menu
			_menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");

			// The panel is 80 pixels wider than a button, so buttonX below centres the buttons
			// with 40 pixels on each side. The height of 100 is provisional; Update recomputes it
			// from the button count.
			int menuWidth = _buttonWidth + 80;
			int menuHeight = 100;
			_menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, menuWidth, menuHeight);
			AddChildComponent(_menu);

			int buttonX = (menuWidth - _buttonWidth) / 2;
			// The extra step leaves room for the close button, which keeps Y 0. With a button
			// height of 18, the first button placed lands at 26, the next at 48, and so on.
			int buttonY = ButtonSeparate;
			// Add the close button at the end (back)
			buttonY += ButtonSeparate + _buttonHeight;

			// Walking the list backwards gives the last-added button the smallest Y and the
			// first-added the largest, next to where the title goes. The close button is not in
			// _buttons yet, so the loop does not place it.
			for (int i = _buttons.Count - 1; i >= 0; i--)
			{
				var button = _buttons[i];
				button.X = buttonX;
				button.Y = buttonY;
				_menu.AddChildComponent(button);
				buttonY += _buttonHeight + ButtonSeparate;
			}

			// Title
			var titleText = new Label("title-text", buttonBoldBitmapFontData, TextManager.Instance.GetText("button.extras").ToUpperInvariant(), 0, 0);
			titleText.ColorSet(UiItem.Blue);
			Image titleImage = new Image("title-image", TextureManager.Instance.GetTexture("ui_ico_menu"), 0, 0, 0);
			const int TITLE_PADDING = 2;
			// Title box width is the icon plus the text plus 12 pixels and three paddings; its
			// height is the icon plus the white box's vertical insets.
			int titleContainerWidth = titleImage.Width + titleText.Width + 12 + (TITLE_PADDING * 3);
			int titleContainerHeight = titleImage.Height + boxWhite.InsetTop + boxWhite.InsetBottom;
			_title = new Ninepatch("title-container", boxWhite, 0, 0, 0, titleContainerWidth, titleContainerHeight);
			_title.X = 0;
			// buttonY now points one step past the last button, so the title sits one more gap
			// beyond the stack.
			_title.Y = buttonY + ButtonSeparate;
			_menu.AddChildComponent(_title);
			_title.AddChildComponent(titleText);
			_title.AddChildComponent(titleImage);
			int titleImageWidth = titleImage.Width + (TITLE_PADDING * 2);
			// Centres the text in the space to the right of the padded icon. For example, with a
			// box of 100, an icon of 16 (20 with padding) and text of 50: X = 20 + (100 - 20 - 50)
			// / 2 = 35.
			titleText.X = titleImageWidth + (_title.Width - titleImageWidth - titleText.Width) / 2;
			// CJK fonts are shifted three pixels instead of one.
			titleText.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
			titleImage.X = TITLE_PADDING;
			titleImage.Y = 0;

			string backButtonText = "<   " + TextManager.Instance.GetText("button.back");
			var dummyLabel = new Label("dummy", buttonBitmapFontData, backButtonText, 0, 0);
			// The back button is sized to its own text, measured through the throwaway label, plus
			// 8 pixels rather than to _buttonWidth. It keeps position 0,0 inside the panel.
			_closeButton = new TextButton("back", boxPink, boxBlue, backButtonText, buttonBitmapFontData, Microsoft.Xna.Framework.Color.White, UiItem.Blue, 0, 0, 0, dummyLabel.Width + TITLE_PADDING * 4, buttonBitmapFontData.UiHeight + boxPink.InsetBottom + boxPink.InsetTop);
			_closeButton.Callback = () =>
			{
				UiComponent.Instance.ShowStartMenu();
			};
			// Appended after the layout loop, so the loop never moves it, but it still becomes the
			// last navigation index; PreviousButton from no selection lands here.
			_buttons.Add(_closeButton);
			_menu.AddChildComponent(_closeButton);

			BitmapFontData simpleFont = BitmapFontsManager.Instance.GetFont();

			_gamepadButtonOk = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName), 0, 0, 0);
			AddChildComponent(_gamepadButtonOk);
			_gamepadTextOk = new Label("legend_ok_text", simpleFont, " : " + TextManager.Instance.GetText("button.select"), 0, 0);
			_gamepadTextOk.ColorSet(UiItem.LegendTextColor);
			_gamepadTextOk.SetShadow(UiItem.LegendTextShadowColor);
			AddChildComponent(_gamepadTextOk);

			_gamepadButtonCancel = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName), 0, 0, 0);
			AddChildComponent(_gamepadButtonCancel);
			_gamepadTextCancel = new Label("legend_cancel_text", simpleFont, TextManager.Instance.GetText("button.back") + " : ", 0, 0);
			_gamepadTextCancel.ColorSet(UiItem.LegendTextColor);
			_gamepadTextCancel.SetShadow(UiItem.LegendTextShadowColor);
			AddChildComponent(_gamepadTextCancel);

			// Legends are shown or hidden once, from whether a gamepad is present at construction;
			// nothing in this class changes them afterwards.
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

			// Sounds for hover and use buttons
			SoundFx hoverSound = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
			SoundFx useSound = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
			// _buttons already includes the close button here, so every navigable button gets both
			// sounds.
			foreach (TextButton button in _buttons)
			{
				button.SoundHover = hoverSound;
				button.SoundUse = useSound;
			}
			_closeButton.SoundHover = hoverSound;
			_closeButton.SoundUse = useSound;

			KeyListener = new KeyAdapter()
			{
				KeyPressedAction = e =>
				{
					if (!e.AutoRepeat)
					{
						// This test sits outside the if/else chain below, so a press that also
						// matches a binding there runs both actions.
						if (e.Key == Keys.Escape || e.Key == Keys.Back)
						{
							_closeButton.OnUse();
							e.Consumed = true;
						}

						// Each branch checks the configurable binding and a fixed key, so the
						// arrows, Enter and Space work whatever the bindings are.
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
						else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter || e.Key == Keys.Space)
						{
							// With nothing highlighted (-1), the press is still consumed but does
							// nothing.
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
				ButtonPressedAction = gamepadEvent =>
				{
					if (!gamepadEvent.AutoRepeat)
					{
						// Unlike the keyboard handler, pad presses never set Consumed, and back is
						// only checked when none of the earlier bindings matched.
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
								_buttons[_indexSelectedButton].OnUse();
							}
						}
						else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
						{
							_closeButton.OnUse();
						}
					}
				}
			};

			MouseListener = new InitialMoveMouseAdapter(() =>
			{
				// SelectButton(-1) calls OnExit on every button and leaves the index at -1,
				// clearing the keyboard or pad highlight. Hide resets this adapter.
				_indexSelectedButton = -1;
				SelectButton(_indexSelectedButton);
			});
		}

		public override void Display()
		{
			// Update(0) lays everything out against the parent before base.Display shows it; input
			// is only enabled afterwards.
			Update(0);
			base.Display();
			Inputable = true;
			UiComponent.Instance.SetEffectCrt();
		}

		public override void Update(int elapsedMilliseconds)
		{
			// Takes the parent's size, so ParentItem must be set before Display or Update runs.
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

			// _buttons includes the close button, and the two extra rows cover the reserved close
			// slot and the title. For example, with 7 entries and a button height of 18: (7 + 2) *
			// 22 - 2 = 196.
			_menu.Height = ((_buttons.Count + 2) * (_buttonHeight + ButtonSeparate)) - 2;

			_menu.X = (Width - _menu.Width) / 2;
			// Centred, then shifted by the container's top inset.
			_menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

			int gamepadLegendsX = _menu.X;
			// Legends sit one gap above the panel's Y, with the OK pair flush with its left edge.
			int gamepadLegendsY = _menu.Y - _gamepadButtonOk.Height - ButtonSeparate;

			_gamepadButtonOk.X = gamepadLegendsX;
			_gamepadButtonOk.Y = gamepadLegendsY;
			_gamepadTextOk.X = gamepadLegendsX + _gamepadButtonOk.Width;
			// The text is vertically centred against the icon; the cancel text reuses this Y.
			_gamepadTextOk.Y = gamepadLegendsY + ((_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2);

			gamepadLegendsX = _menu.X + _menu.Width;
			// The cancel icon is right-aligned to the panel's right edge, with its text placed
			// immediately to its left.
			_gamepadButtonCancel.X = gamepadLegendsX - _gamepadButtonCancel.Width;
			_gamepadButtonCancel.Y = gamepadLegendsY;
			_gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
			_gamepadTextCancel.Y = _gamepadTextOk.Y;

			base.Update(elapsedMilliseconds);
		}

		public void SelectButton(int num)
		{
			// Any out-of-range index, including -1, means no selection.
			if (num >= 0 && num < _buttons.Count)
			{
				SelectButton(_buttons[num]);
			} else // No button selected
			{
				// null matches no button, so every button gets OnExit, and IndexOf(null) sets the
				// index back to -1.
				SelectButton(null!);
			}
		}

		public void SelectButton(Button selectedButton)
		{
			if (_buttons.Count > 0)
			{
				// Only the matching button gets OnEnter; every other one gets OnExit, so at most
				// one stays highlighted.
				foreach (Button button in _buttons)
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
				// The index is recomputed from the button itself, so selecting by reference keeps
				// keyboard and pad navigation in step.
				_indexSelectedButton = _buttons.IndexOf((TextButton)selectedButton);
			}
		}

		public void PreviousButton()
		{
			if (_buttons.Count > 0)
			{
				// From index 0 or from no selection, it wraps to the last entry, the close button.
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
			if (_buttons.Count > 0)
			{
				// From the last entry it wraps to 0; from -1 it moves to 0.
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
			// Undoes Display: input goes off, the CRT effect is cleared, and the mouse adapter is
			// reset before hiding.
			Inputable = false;
			UiComponent.Instance.SetEffectNone();
			((InitialMoveMouseAdapter)MouseListener).Reset();
			base.Hide();
		}

		public override TextureAtlas TextureAtlas
		{
			get
			{
				return UiComponent.UiAtlas;
			}
		}
	}
}
