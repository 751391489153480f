/*
 * Cuts one texture region into the nine pieces of a ninepatch: four corners, four edges and a
 * center. The source insets serve as the cut lines. ComputeTextures must run after Texture and the
 * SourceInset values are set. The pieces it makes refer to the same atlas as the source, with the
 * source's position added to their offsets.
 */
using game.logger;
using game.texture;

namespace game.ninepatch
{
    public class NinepatchData
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(NinepatchData));

        public NinepatchData(string id, Texture texture)
        {
            Id = id;
            Texture = texture;
        }

        /// <summary>
        /// Example: a 30x20 texture with source insets top 4, left 5, right 6 and bottom 3 gives
        /// cuts at x=5, x=24, y=4 and y=17. The top-left piece is then 5x4, the center 19x13 and
        /// the bottom-right 6x3. Each piece is named with the ninepatch id plus a suffix such as
        /// "_top_left".
        /// </summary>
        public void ComputeTextures()
        {
            Logger.Debug("Computing textures for ninepatch " + Id);
            var sourceTop = SourceInsetTop;
            var sourceLeft = SourceInsetLeft;
            var sourceRight = Texture.Width - SourceInsetRight;
            var sourceBottom = Texture.Height - SourceInsetBottom;

            TopLeftTexture = DefineTexture(Id + "_top_left", 0, 0, sourceLeft, sourceTop);
            TopTexture = DefineTexture(Id + "_top", sourceLeft, 0, sourceRight, sourceTop);
            TopRightTexture = DefineTexture(Id + "_top_right", sourceRight, 0, Texture.Width, sourceTop);
            CenterLeftTexture = DefineTexture(Id + "_center_left", 0, sourceTop, sourceLeft, sourceBottom);
            CenterTexture =
                DefineTexture(Id + "_center", sourceLeft, sourceTop, sourceRight, sourceBottom);
            CenterRightTexture = DefineTexture(Id + "_center_right", sourceRight, sourceTop, Texture.Width, sourceBottom);
            BottomLeftTexture = DefineTexture(Id + "_bottom_left", 0, sourceBottom, sourceLeft, Texture.Height);
            BottomTexture = DefineTexture(Id + "_bottom", sourceLeft, sourceBottom, sourceRight, Texture.Height);
            BottomRightTexture = DefineTexture(Id + "_bottom_right", sourceRight, sourceBottom, Texture.Width,
                Texture.Height);
        }

        /// <summary>
        /// Takes corner coordinates relative to the source texture and returns a region on the same
        /// atlas, shifted by the source's X and Y, with size x2-x1 by y2-y1. Insets that add up to
        /// more than the texture's size would give negative sizes.
        /// </summary>
        private Texture DefineTexture(string id, int x1, int y1, int x2, int y2)
        {
            return new Texture(id, Texture.TextureAtlas, Texture.X + x1, Texture.Y + y1, x2 - x1, y2 - y1);
        }

        public string Id { get; private set; }

        public Texture Texture { get; private set; }

        public int InsetTop { get; set; }

        public int InsetLeft { get; set; }

        public int InsetBottom { get; set; }

        public int InsetRight { get; set; }

        /// <summary>
        /// The source insets are the cut distances in pixels, measured inward from each matching
        /// edge of Texture.
        /// </summary>
        public int SourceInsetTop { get; set; }

        public int SourceInsetLeft { get; set; }

        public int SourceInsetBottom { get; set; }

        public int SourceInsetRight { get; set; }

        public Texture TopLeftTexture { get; set; }
        public Texture TopTexture { get; set; }
        public Texture TopRightTexture { get; set; }
        public Texture CenterLeftTexture { get; set; }
        public Texture CenterTexture { get; set; }
        public Texture CenterRightTexture { get; set; }
        public Texture BottomLeftTexture { get; set; }
        public Texture BottomTexture { get; set; }
        public Texture BottomRightTexture { get; set; }
    }
}
