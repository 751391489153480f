/*
 * A textured quad for one glyph that also carries its own colour, a visibility flag and the index
 * of the line it belongs to. Both Init overloads reset the colour to the one passed in and make
 * the glyph visible again, so a re-initialised instance keeps no previous state.
 */
using Microsoft.Xna.Framework;
using game.sprite;
using game.texture;

namespace game.ui
{
    public class BitmapChar : Quad
    {
        private Color _charColor;
        
        /// <summary>
        /// Index of the text line this glyph belongs to; it is set from outside through LineIndex
        /// and starts at 0.
        /// </summary>
        private int _lineIndex;
        
        private bool _visible = true;

        public BitmapChar() : base(0, 0, 0, null)
        {
            _charColor = Color.White;
        }

        public override void Init(float x, float y, float z, Texture texture, Color color)
        {
            base.Init(x, y, z, texture, color);
            _charColor = color;
            _visible = true;
        }

        public override void Init(float x, float y, float z, float width, float height, Texture texture, Color color)
        {
            base.Init(x, y, z, width, height, texture, color);
            _charColor = color;
            _visible = true;
        }

        public Color CharColor
        {
            get => _charColor;
            set => _charColor = value;
        }

        public bool Visible
        {
            get => _visible;
            set => this._visible = value;
        }

        public int LineIndex
        {
            get => _lineIndex;
            set => _lineIndex = value;
        }
    }
}
