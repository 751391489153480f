/*
 * A button drawn as three stacked nine-patch backgrounds, for normal, hover and pressed, each
 * holding its own copy of the label. Only one background is visible at a time: OnEnter and
 * OnReleased show hover, OnPressed shows pressed, and OnExit shows normal. Setting Visible or
 * Inputable always returns the button to normal. The shorter constructors fill in the longest one,
 * reusing one background or colour for several states. SetText and PrepareText keep all three
 * labels on one line, with the same string, at the same horizontally centred spot.
 */
using game.font;
using game.input;
using game.ninepatch;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    public class TextButton : Button
    {
        private readonly Ninepatch _normalBackground;
        private readonly Ninepatch _hoverBackground;
        private readonly Ninepatch _clickBackground;

        private readonly BitmapText _normalText;
        private readonly BitmapText _hoverText;
        private readonly BitmapText _clickText;

        private readonly Color _normalTextColor;
        private readonly Color _hoverTextColor;
        private readonly Color _clickTextColor;

        /// <summary>
        /// White tint on all three backgrounds; otherwise as the next constructor.
        /// </summary>
        public TextButton(string id, NinepatchData normalBackgroundData, string text, BitmapFontData textfontData, Color normalTextColor, Color hoverTextColor, int x, int y, int z, int width, int height)
            : this(id, normalBackgroundData, Color.White, Color.White, text, textfontData, normalTextColor, hoverTextColor, x, y, z, width, height)
        {
        }

        /// <summary>
        /// One background image serves all three states; the pressed state takes the hover tints
        /// for both background and text.
        /// </summary>
        public TextButton(string id, NinepatchData normalBackgroundData, Color normalBackgroundColor, Color hoverBackgroundColor,
                        string text, BitmapFontData textfontData, Color normalTextColor, Color hoverTextColor, int x, int y, int z, int width, int height)
            : this(id, normalBackgroundData, normalBackgroundData, normalBackgroundData, normalBackgroundColor, hoverBackgroundColor, hoverBackgroundColor, text, textfontData, normalTextColor, hoverTextColor, hoverTextColor, x, y, z, width, height)
        {
        }

        /// <summary>
        /// Hover and pressed share the second background, all untinted. Normal and hover text both
        /// use normalTextColor, and only the pressed text takes clickTextColor.
        /// </summary>
        public TextButton(string id, NinepatchData normalBackgroundData, NinepatchData hoverBackgroundData,
                        string text, BitmapFontData textfontData, Color normalTextColor, Color clickTextColor, int x, int y, int z, int width, int height)
            : this(id, normalBackgroundData, hoverBackgroundData, hoverBackgroundData, Color.White, Color.White, Color.White, text, textfontData, normalTextColor, normalTextColor, clickTextColor, x, y, z, width, height)
        {
        }

        public TextButton(string id, NinepatchData normalBackgroundData, NinepatchData hoverBackgroundData, NinepatchData clickBackgroundData,
                        Color normalBackgroundColor, Color hoverBackgroundColor, Color clickBackgroundColor,
                        string text, BitmapFontData textfontData, Color normalTextColor, Color hoverTextColor, Color clickTextColor, int x, int y, int z, int width, int height)
            : base(id, x, y, z, width, height)
        {
            // Each background fills the whole button from its origin, so the three stack exactly.
            _normalBackground = new Ninepatch("normal-ninepatch-" + id, normalBackgroundData, 0, 0, 0, width, height);
            _normalBackground.ColorSet(normalBackgroundColor);
            AddChildComponent(_normalBackground);
            // Geometry is updated after the first background is attached and before the label is
            // measured against its content area.
            UpdateGeometry(0);
            _normalBackground.Visible = true;

            _hoverBackground = new Ninepatch("hover-ninepatch-" + id, hoverBackgroundData, 0, 0, 0, width, height);
            _hoverBackground.ColorSet(hoverBackgroundColor);
            AddChildComponent(_hoverBackground);
            _hoverBackground.Visible = false;

            _clickBackground = new Ninepatch("click-ninepatch-" + id, clickBackgroundData, 0, 0, 0, width, height);
            _clickBackground.ColorSet(clickBackgroundColor);
            AddChildComponent(_clickBackground);
            _clickBackground.Visible = false;

            _normalTextColor = normalTextColor;
            _hoverTextColor = hoverTextColor;
            _clickTextColor = clickTextColor;

            _normalText = new BitmapText("normal-text-" + id, textfontData, text, 0, 0, 0, width, height, true);
            _normalText.SingleLine = true;
            _normalText.UpdateGeometry(0);
            // Centres the label in the background's content area; with content 100 wide and text
            // 60 wide, X = 20.
            int elementX = (_normalBackground.ContentItem.Width - _normalText.Width) / 2;
            int elementY = 0;
            _normalText.X = elementX;
            _normalText.Y = elementY;
            _normalText.ColorSet(_normalTextColor);
            // Labels are children of their backgrounds, so each label shows and hides with its
            // state.
            _normalBackground.AddChildComponent(_normalText);

            _hoverText = new BitmapText("hover-text-" + id, textfontData, text, 0, 0, 0, width, height, true);
            _hoverBackground.AddChildComponent(_hoverText);

            _clickText = new BitmapText("click-text-" + id, textfontData, text, 0, 0, 0, width, height, true);
            _clickBackground.AddChildComponent(_clickText);

            // PrepareText applies the same layout again and also places and colours the hover and
            // pressed labels.
            PrepareText();
        }

        public override void OnPressed()
        {
            _normalBackground.Visible = false;
            _clickBackground.Visible = true;
            _hoverBackground.Visible = false;

            base.OnPressed();
        }

        public override void OnReleased()
        {
            _normalBackground.Visible = false;
            _clickBackground.Visible = false;
            // After a release the pointer is taken as still over the button, so hover is shown
            // rather than normal.
            _hoverBackground.Visible = true;

            base.OnReleased();
        }

        public override void OnEnter()
        {
            _normalBackground.Visible = false;
            _clickBackground.Visible = false;
            _hoverBackground.Visible = true;

            base.OnEnter();
        }

        public override void OnExit()
        {
            _normalBackground.Visible = true;
            _clickBackground.Visible = false;
            _hoverBackground.Visible = false;

            base.OnExit();
        }

        public override bool Visible
        {
            set
            {
                // The backgrounds reset to normal whatever value is set, even when hiding.
                _normalBackground.Visible = true;
                _clickBackground.Visible = false;
                _hoverBackground.Visible = false;

                base.Visible = value;
            }
            get
            {
                return base.Visible;
            }
        }

        public override bool Inputable
        {
            set
            {
                // As with Visible, any change of Inputable also clears a hover or pressed look.
                _normalBackground.Visible = true;
                _clickBackground.Visible = false;
                _hoverBackground.Visible = false;

                base.Inputable = value;
            }
            get
            {
                return base.Inputable;
            }
        }

        public override TextureAtlas TextureAtlas => _normalBackground.TextureAtlas;

        public void SetText(string text)
        {
            _normalText.Text = text;
            _hoverText.Text = text;
            _clickText.Text = text;
            PrepareText();
        }

        private void PrepareText()
        {
            _normalText.SingleLine = true;
            _normalText.UpdateGeometry(0);
            // One X, taken from the normal label's width, serves all three labels, since they
            // share string and font.
            int elementX = (_normalBackground.ContentItem.Width - _normalText.Width) / 2;
            int elementY = 0;
            _normalText.X = elementX;
            _normalText.Y = elementY;
            _normalText.ColorSet(_normalTextColor);

            _hoverText.SingleLine = true;
            _hoverText.UpdateGeometry(0);
            _hoverText.X = elementX;
            _hoverText.Y = elementY;
            _hoverText.ColorSet(_hoverTextColor);

            _clickText.SingleLine = true;
            _clickText.UpdateGeometry(0);
            _clickText.X = elementX;
            _clickText.Y = elementY;
            _clickText.ColorSet(_clickTextColor);
        }

        public override int Width
        {
            get => base.Width;

            set
            {
                // Resizes each direct child, including the three backgrounds, before the button
                // itself; the labels sit inside the backgrounds and are not set here.
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i].Width = value;
                }
                base.Width = value;
            }
        }

        public override int Height
        {
            get => base.Height;

            set
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i].Height = value;
                }
                base.Height = value;
            }
        }
    }
}
