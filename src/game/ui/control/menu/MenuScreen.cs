/*
 * Builds the whole screen once in the constructor and lays it out again on every Update, from the
 * parent's size. Display refreshes the gamepad list and shows the legend only when a pad is
 * present. It then enables input, highlights the first navigator button silently when there is a
 * pad, and turns on the CRT effect. Hide undoes the input, the effect and the mouse adapter. Key
 * and pad presses go through one nested listener: the subclass hooks see them first, and Navigator
 * gets them when a hook returns false. Escape and the pad's back button use the back button, whose
 * callback is Close.
 */
using System;
using game.font;
using game.input;
using game.manager;
using game.ninepatch;
using game.sound;
using game.text;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui.control.menu
{
    /// <summary>
    /// Base of the full-screen menus written in the style of the extras screens: a black fill, a
    /// centred background picture, a blue menu container with a title tab (icon and bold title)
    /// at its top and a back button at its bottom, and the gamepad legend under it. Subclasses put
    /// their content in Menu between the two, and add their buttons to Navigator for key and pad
    /// navigation. The CRT look is on while the screen is shown.
    /// </summary>
    public abstract class MenuScreen : UiItem
    {
        /// <summary>
        /// Every child is created at this depth, so the screen's layers stack by the order they are
        /// added.
        /// </summary>
        protected static readonly int DefaultZ = 1;
        protected static readonly int ContentPadding = 4;
        private static readonly int TitlePadding = 2;
        private static readonly int LegendSeparation = 2;

        /// <summary>
        /// Fonts and box styles are fetched once here so that subclasses can build their content
        /// with the same look.
        /// </summary>
        protected readonly BitmapFontData SimpleFont;
        protected readonly BitmapFontData BoldFont;
        protected readonly NinepatchData BoxWhite;
        protected readonly NinepatchData BoxPink;
        protected readonly NinepatchData BoxBlue;

        protected readonly Ninepatch Menu;
        protected readonly TextButton CloseButton;
        protected readonly MenuNavigator Navigator = new MenuNavigator();

        private readonly Image _blackBackgroundImage;
        private readonly Image _backgroundImage;
        private readonly NinepatchData _menuNinepatchData;
        private readonly Ninepatch _title;
        private readonly Image _titleImage;
        private readonly Label _titleLabel;
        private readonly Image _legendOkImage;
        private readonly Label _legendOkLabel;
        private readonly Image _legendBackImage;
        private readonly Label _legendBackLabel;
        private readonly InitialMoveMouseAdapter _mouseAdapter;

        protected MenuScreen(string id, string titleKey, string iconTexture, string backgroundTexture, int menuWidth, int menuHeight)
            : base(id, 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            // The screen stays hidden until Display is called.
            Visible = false;

            SimpleFont = BitmapFontsManager.Instance.GetFont();
            BoldFont = BitmapFontsManager.Instance.GetBoldFont();
            BoxWhite = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
            BoxPink = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
            BoxBlue = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

            // A white box texture tinted black serves as a plain fill; Update stretches it over
            // the whole screen.
            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _backgroundImage = new Image("background", TextureManager.Instance.GetTexture(backgroundTexture), 0, 0, DefaultZ);
            AddChildComponent(_backgroundImage);

            _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
            Menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DefaultZ, menuWidth, menuHeight);
            AddChildComponent(Menu);

            // back button, at the bottom left of the menu
            var backText = "<   " + TextManager.Instance.GetText("button.back");
            // This label is never added to the tree; it only measures the back text, so the button
            // fits it.
            var backLabel = new Label("dummy", SimpleFont, backText);
            // Width is the text width plus 8 (four TitlePadding), and height is the font's UI
            // height plus the pink box insets; a 40-pixel-wide text gives a 48-pixel-wide button.
            CloseButton = new TextButton("back", BoxPink, BoxBlue, backText, SimpleFont, Color.White, Blue,
                ContentPadding + 1, ContentPadding, 0, backLabel.Width + TitlePadding * 4,
                SimpleFont.UiHeight + BoxPink.InsetBottom + BoxPink.InsetTop);
            // A click, Escape and the pad's back button all reach Close through this callback,
            // because the navigator's back button is this same button.
            CloseButton.Callback = Close;
            CloseButton.SoundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            CloseButton.SoundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            Menu.AddChildComponent(CloseButton);
            Navigator.BackButton = CloseButton;

            // title tab, at the top left of the menu
            _titleImage = new Image("title-image", TextureManager.Instance.GetTexture(iconTexture));
            // A null key is read as an empty key rather than passed on.
            _titleLabel = new Label("title-text", BoldFont, TextManager.Instance.GetText(titleKey ?? "").ToUpperInvariant());
            _titleLabel.ColorSet(Blue);
            // The tab is created with zero size; LayoutTitle gives it its real size and position
            // once the icon and label are inside.
            _title = new Ninepatch("title-container", BoxWhite, ContentPadding + 1, 0, 0, 0, 0);
            Menu.AddChildComponent(_title);
            _title.AddChildComponent(_titleImage);
            _title.AddChildComponent(_titleLabel);
            // This must come after Menu exists, because the tab's Y is taken from the menu's
            // content height.
            LayoutTitle();

            // gamepad legend
            _legendOkImage = new Image("legend_ok_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName));
            AddChildComponent(_legendOkImage);
            _legendOkLabel = new Label("legend_ok_text", SimpleFont, " : " + TextManager.Instance.GetText("button.select"));
            _legendOkLabel.ColorSet(LegendTextColor);
            _legendOkLabel.SetShadow(LegendTextShadowColor);
            AddChildComponent(_legendOkLabel);
            _legendBackImage = new Image("legend_cancel_image", TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName));
            AddChildComponent(_legendBackImage);
            _legendBackLabel = new Label("legend_cancel_text", SimpleFont, TextManager.Instance.GetText("button.back") + " : ");
            _legendBackLabel.ColorSet(LegendTextColor);
            _legendBackLabel.SetShadow(LegendTextShadowColor);
            AddChildComponent(_legendBackLabel);

            // A single object serves as both the key listener and the gamepad listener, so both
            // inputs share the same dispatch order.
            var inputListener = new MenuInputListener(this);
            KeyListener = inputListener;
            GamepadListener = inputListener;
            // The first mouse move drops the key or pad highlight, so the pointer drives it.
            _mouseAdapter = new InitialMoveMouseAdapter(() => Navigator.Select(-1));
            MouseListener = _mouseAdapter;
        }

        /// <summary>
        /// Runs when the back button is used, from Escape or the pad's back button.
        /// </summary>
        public Action CloseCallback { get; set; }

        /// <summary>
        /// Lowest and highest Y (in the menu's content area) of the room left for the screen's own
        /// content, between the back button and the title tab; and its width.
        /// </summary>
        protected int ContentAreaBottom => CloseButton.Y + CloseButton.Height + ContentPadding;

        /// <summary>
        /// The content ends one padding below the title tab's Y, which LayoutTitle sets.
        /// </summary>
        protected int ContentAreaTop => _title.Y - ContentPadding;

        /// <summary>
        /// The content width is the menu's inner width less one padding on each side.
        /// </summary>
        protected int ContentAreaWidth => Menu.ContentItem.Width - ContentPadding * 2;

        /// <summary>
        /// Subclasses can override this to run their own steps before or instead of closing.
        /// </summary>
        protected virtual void Close()
        {
            if (CloseCallback != null)
            {
                CloseCallback();
            }
            else
            {
                // With no callback set, the screen removes itself through the UI component.
                UiComponent.Instance.HideCurrentComponent();
            }
        }

        /// <summary>
        /// Changes the title tab and the background picture; a null or unknown name keeps the
        /// current one.
        /// </summary>
        protected void SetTitle(string titleKey, string iconTexture, string backgroundTexture)
        {
            // The texture is looked up only for a non-null name, and a lookup that returns null
            // leaves the old icon in place.
            var icon = iconTexture != null ? TextureManager.Instance.GetTexture(iconTexture) : null;
            if (icon != null)
            {
                _titleImage.Texture = icon;
            }

            if (titleKey != null)
            {
                _titleLabel.Text = TextManager.Instance.GetText(titleKey).ToUpperInvariant();
                // The label's geometry is refreshed here so that LayoutTitle reads the width of
                // the new text.
                _titleLabel.UpdateGeometry(0);
            }

            var background = backgroundTexture != null ? TextureManager.Instance.GetTexture(backgroundTexture) : null;
            if (background != null)
            {
                _backgroundImage.Texture = background;
            }

            // The tab is laid out again even when nothing changed, so its size always follows the
            // current icon and text.
            LayoutTitle();
        }

        private void LayoutTitle()
        {
            // Example: a 16-pixel icon and a 50-pixel label give iconWidth 20 and a tab width of
            // 20 + 50 + 12 + 2 = 84.
            int iconWidth = _titleImage.Width + TitlePadding * 2;
            _title.Width = iconWidth + _titleLabel.Width + 12 + TitlePadding;
            _title.Height = Math.Max(_titleImage.Height, SimpleFont.UiHeight) + BoxWhite.InsetTop + BoxWhite.InsetBottom;
            // This puts the tab flush with the top edge of the menu's content area.
            _title.Y = Menu.ContentItem.Height - _title.Height;
            // The tab's geometry is updated before the label is centred, because the centring
            // reads ContentItem.Width.
            _title.UpdateGeometry(0);
            _titleImage.X = TitlePadding;
            _titleImage.Y = 0;
            // The label is centred in the space to the right of the icon; with a content width of
            // 78, that is 20 + (78 − 20 − 50) / 2 = 24.
            _titleLabel.X = iconWidth + (_title.ContentItem.Width - iconWidth - _titleLabel.Width) / 2;
            // The label is shifted by −3 with CJK fonts and by −1 otherwise.
            _titleLabel.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
        }

        public override void Display()
        {
            // The pad list is refreshed before HasGamepad is read, so a pad plugged in since the
            // last check counts.
            GamepadManager.Instance.ListGamepads(false);
            bool hasGamepad = GamepadManager.Instance.HasGamepad;
            _legendOkImage.Visible = hasGamepad;
            _legendOkLabel.Visible = hasGamepad;
            _legendBackImage.Visible = hasGamepad;
            _legendBackLabel.Visible = hasGamepad;

            // Laying out before base.Display means the first frame is shown already in place.
            Update(0);
            base.Display();
            Inputable = true;
            CloseButton.Inputable = true;

            // The highlight is cleared first, so a screen shown again without a pad starts with no
            // button lit.
            Navigator.Select(-1);
            if (hasGamepad)
            {
                // With an empty navigator this ends up as Select(−1) and lights nothing.
                Navigator.SelectSilently(0);
            }

            // Hide turns this effect off again.
            UiComponent.Instance.SetEffectCrt();
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The screen takes its parent's size each frame, so a resize is picked up on the next
            // Update.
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

            Menu.X = (Width - Menu.Width) / 2;
            // The menu is centred, then moved by 8 (four LegendSeparation) to leave room for the
            // legend; a 360-high screen and a 200-high menu give Y = 88.
            Menu.Y = (Height - Menu.Height) / 2 + LegendSeparation * 4;

            // The legend sits under the menu: select on the left, back on the right.
            int legendY = Menu.Y - _legendOkImage.Height - LegendSeparation;
            // The legend line sits one image height plus 2 below the menu's Y.
            _legendOkImage.X = Menu.X;
            _legendOkImage.Y = legendY;
            _legendOkLabel.X = Menu.X + _legendOkImage.Width;
            // The select label is centred vertically on its icon.
            _legendOkLabel.Y = legendY + (_legendOkImage.Height - _legendOkLabel.Height) / 2;
            _legendBackImage.X = Menu.X + Menu.Width - _legendBackImage.Width;
            _legendBackImage.Y = legendY;
            // The back label ends at the back icon's left edge; its text ends with " : " so it
            // reads toward the icon.
            _legendBackLabel.X = _legendBackImage.X - _legendBackLabel.Width;
            _legendBackLabel.Y = _legendOkLabel.Y;

            // The children are updated after this screen has placed them, so they work with the
            // new positions.
            base.Update(elapsedMilliseconds);
        }

        public override void Hide()
        {
            Inputable = false;
            UiComponent.Instance.SetEffectNone();
            // The adapter is reset so that, after the screen is shown again, the first mouse move
            // again clears the key or pad highlight.
            _mouseAdapter.Reset();
            base.Hide();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;

        /// <summary>
        /// A key the screen handles itself before the navigation; true when used.
        /// </summary>
        protected virtual bool OnKeyPressed(KeyEvent e)
        {
            // By default every key goes on to the navigator.
            return false;
        }

        protected virtual bool OnButtonPressed(GamepadEvent gamepadEvent)
        {
            return false;
        }

        /// <summary>
        /// Sends key and pad presses to the screen first, then to the navigation.
        /// </summary>
        private class MenuInputListener : IKeyListener, IGamepadListener
        {
            private readonly MenuScreen _screen;

            public MenuInputListener(MenuScreen screen)
            {
                _screen = screen;
            }

            /// <summary>
            /// What HandleKey returns is not used here.
            /// </summary>
            public void KeyPressed(KeyEvent e)
            {
                if (!_screen.OnKeyPressed(e))
                {
                    _screen.Navigator.HandleKey(e);
                }
            }

            /// <summary>
            /// Long presses and releases are ignored, as are the navigator's auto-repeats, so one
            /// press moves one step.
            /// </summary>
            public void KeyLongPressed(KeyEvent e)
            {
            }

            public void KeyReleased(KeyEvent e)
            {
            }

            public void ButtonPressed(GamepadEvent gamepadEvent)
            {
                if (!_screen.OnButtonPressed(gamepadEvent))
                {
                    _screen.Navigator.HandleButton(gamepadEvent);
                }
            }

            public void ButtonLongPressed(GamepadEvent gamepadEvent)
            {
            }

            public void ButtonReleased(GamepadEvent gamepadEvent)
            {
            }
        }
    }
}
