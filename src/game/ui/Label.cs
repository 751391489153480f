using game.font;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// A single line of text that sizes itself to its text: it is laid out in the constructor, so
    /// Width and Height (one font line) are valid right after it is built.
    /// </summary>
    public class Label : BitmapText
    {
        /// <summary>
        /// Set by Hide, which hands the glyphs back to the pool; the next show lays the text out
        /// again.
        /// </summary>
        private bool _glyphsReleased;

        public Label(string id, BitmapFontData font, string text, int x = 0, int y = 0, int z = 0)
            : base(id, font, text ?? "", x, y, z, 0, 0, false)
        {
            SingleLine = true;
            UpdateGeometry(0);
        }

        /// <summary>
        /// Shadow one unit to the right, the offset most legends use.
        /// </summary>
        public void SetShadow(Color shadowColor)
        {
            SetShadow(shadowColor, 1, 0);
        }

        public void SetShadow(Color shadowColor, int shadowOffsetX)
        {
            SetShadow(shadowColor, shadowOffsetX, 0);
        }

        public void UpdateGeometry()
        {
            UpdateGeometry(0);
        }

        public void Update()
        {
            Update(0);
        }

        public override void Hide()
        {
            base.Hide();
            _glyphsReleased = true;
        }

        public override void Display()
        {
            RebuildIfReleased(true);
            base.Display();
        }

        public override bool Visible
        {
            get => base.Visible;
            set
            {
                RebuildIfReleased(value);
                base.Visible = value;
            }
        }

        private void RebuildIfReleased(bool showing)
        {
            if (showing && _glyphsReleased)
            {
                _glyphsReleased = false;
                GeometryChanged = true;
            }
        }
    }
}
