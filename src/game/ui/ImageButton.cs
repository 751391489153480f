/*
 * Draws a button as one texture, with its size taken from that texture when the button is built.
 * The press, release, enter and exit callbacks from Button only change the tint through ColorSet,
 * then pass on to the base class. UpdateGeometry and UpdatePosition both rebuild a single reused
 * quad from the current position, size, Color and Scale, so a tint or move appears once one of
 * them runs.
 */
using game.sprite;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// A button drawn as one texture at its own size, tinted by state: normal, hover (pointer
    /// over it) and pressed.
    /// </summary>
    public class ImageButton : Button
    {
        private readonly Texture _texture;
        private readonly Quad _quad;
        private readonly Color _normalColor;
        private readonly Color _hoverColor;
        private readonly Color _pressedColor;

        /// <summary>
        /// All three tints are white, so the texture is drawn the same in every state.
        /// </summary>
        public ImageButton(string id, Texture texture, int x, int y, int z)
            : this(id, texture, Color.White, Color.White, Color.White, x, y, z)
        {
        }

        public ImageButton(string id, Texture texture, Color normalColor, Color hoverColor, Color pressedColor, int x, int y, int z)
            : base(id, x, y, z, texture?.Width ?? 0, texture?.Height ?? 0)
        {
            _texture = texture;
            _normalColor = normalColor;
            _hoverColor = hoverColor;
            _pressedColor = pressedColor;
            // One quad is kept for the button's lifetime and re-initialized on each layout rather
            // than reallocated.
            _quad = new Quad(0, 0, 0, null);

            ColorSet(_normalColor);
            GeometryChanged = true;
        }

        public Texture Texture => _texture;

        public override TextureAtlas TextureAtlas => _texture?.TextureAtlas;

        public override void OnPressed()
        {
            ColorSet(_pressedColor);
            base.OnPressed();
        }

        public override void OnReleased()
        {
            // Releasing with the pointer still over the button returns to the hover tint,
            // otherwise to normal.
            ColorSet(IsMouseOver() ? _hoverColor : _normalColor);
            base.OnReleased();
        }

        public override void OnEnter()
        {
            ColorSet(_hoverColor);
            base.OnEnter();
        }

        public override void OnExit()
        {
            ColorSet(_normalColor);
            base.OnExit();
        }

        public override bool Visible
        {
            get => base.Visible;
            set
            {
                // Showing or hiding drops the hover and pressed state, so the tint goes back to
                // normal.
                ColorSet(_normalColor);
                base.Visible = value;
            }
        }

        public override void UpdateGeometry(int elapsedMilliseconds)
        {
            LayoutQuad();
            base.UpdateGeometry(elapsedMilliseconds);
        }

        public override void UpdatePosition(int elapsedMilliseconds)
        {
            LayoutQuad();
            base.UpdatePosition(elapsedMilliseconds);
        }

        private void LayoutQuad()
        {
            // Cleared first, so a missing texture or a zero size leaves no stale quad behind.
            Quads.Clear();
            if (_texture == null || Width <= 0 || Height <= 0)
            {
                return;
            }

            // Color is copied in here, which is how the state tint reaches the drawn quad. Scale
            // is set before the vertices are computed so they include it.
            _quad.Init(X, Y, 0, Width, Height, _texture, Color);
            _quad.Scale = Scale;
            _quad.ComputeVerticesPosition();
            Quads.Add(_quad);
        }
    }
}
