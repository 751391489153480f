using System;
using game.ninepatch;
using game.sprite;
using game.texture;

namespace game.ui
{
    /// <summary>
    /// A nine-slice panel: corners keep the draw insets, edges and centre stretch. Children live in
    /// the content area (ContentItem), which sits inside the insets; AddChildComponent and the
    /// remove methods act on that area, and positions of children are content coordinates.
    /// </summary>
    public class Ninepatch : UiItem
    {
        private readonly NinepatchData _ninepatchData;
        private readonly NinepatchContent _contentItem;
        private readonly Quad[] _pieces = new Quad[9];
        private readonly bool _contentSized;

        public Ninepatch(string id, NinepatchData ninepatchData, int x, int y, int z, int width, int height)
            : this(id, ninepatchData, x, y, z, width, height, false)
        {
        }

        /// <summary>
        /// With contentSized, the given width and height (and later Width and Height sets) are the
        /// size of the content area and the insets are added around it; the panel then wraps its
        /// content, and its children are not clipped. Otherwise they are the outer size and the
        /// children are clipped to the content area.
        /// </summary>
        public Ninepatch(string id, NinepatchData ninepatchData, int x, int y, int z, int width, int height, bool contentSized)
            : base(id, x, y, z,
                contentSized ? width + ninepatchData.InsetLeft + ninepatchData.InsetRight : width,
                contentSized ? height + ninepatchData.InsetTop + ninepatchData.InsetBottom : height,
                9, false)
        {
            _ninepatchData = ninepatchData;
            _contentSized = contentSized;

            for (var i = 0; i < _pieces.Length; i++)
            {
                _pieces[i] = new Quad(0, 0, 0, null);
            }

            _contentItem = new NinepatchContent(this);
            _contentItem.ClipChildren = !contentSized;
            base.AddChildComponent(_contentItem);
            ResizeContent();

            GeometryChanged = true;
        }

        public NinepatchData NinepatchData => _ninepatchData;

        /// <summary>
        /// The inner area, inset by the draw insets; callers place and size children against it.
        /// </summary>
        public UiItem ContentItem => _contentItem;

        public override TextureAtlas TextureAtlas => _ninepatchData.Texture?.TextureAtlas;

        public override int Width
        {
            get => base.Width;
            set
            {
                base.Width = _contentSized ? value + _ninepatchData.InsetLeft + _ninepatchData.InsetRight : value;
                ResizeContent();
            }
        }

        public override int Height
        {
            get => base.Height;
            set
            {
                base.Height = _contentSized ? value + _ninepatchData.InsetTop + _ninepatchData.InsetBottom : value;
                ResizeContent();
            }
        }

        public override bool AddChildComponent(UiItem childItem)
        {
            return _contentItem.AddChildComponent(childItem);
        }

        public override bool InsertChildComponent(int index, UiItem childItem)
        {
            return _contentItem.InsertChildComponent(index, childItem);
        }

        public override void RemoveAllChildComponent()
        {
            _contentItem.RemoveAllChildComponent();
        }

        public override bool RemoveChildComponent(UiItem childItem)
        {
            return _contentItem.RemoveChildComponent(childItem);
        }

        public override bool RemoveChildComponent(Predicate<UiItem> predicate)
        {
            return _contentItem.RemoveChildComponent(predicate);
        }

        public override void UpdateGeometry(int elapsedMilliseconds)
        {
            LayoutPieces();
            base.UpdateGeometry(elapsedMilliseconds);
        }

        public void UpdateGeometry()
        {
            UpdateGeometry(0);
        }

        public void Update()
        {
            Update(0);
        }

        public override void UpdatePosition(int elapsedMilliseconds)
        {
            LayoutPieces();
            base.UpdatePosition(elapsedMilliseconds);
        }

        private void ResizeContent()
        {
            _contentItem.X = _ninepatchData.InsetLeft;
            _contentItem.Y = _ninepatchData.InsetBottom;
            _contentItem.Width = Math.Max(0, Width - _ninepatchData.InsetLeft - _ninepatchData.InsetRight);
            _contentItem.Height = Math.Max(0, Height - _ninepatchData.InsetTop - _ninepatchData.InsetBottom);
        }

        /// <summary>
        /// Rows are laid out bottom-up (UI coordinates grow upward): the bottom row first, at the
        /// item's Y. Pieces sit at the item's position in the parent's coordinates.
        /// </summary>
        private void LayoutPieces()
        {
            Quads.Clear();
            if (_ninepatchData.Texture == null)
            {
                return;
            }

            int left = _ninepatchData.InsetLeft;
            int right = _ninepatchData.InsetRight;
            int top = _ninepatchData.InsetTop;
            int bottom = _ninepatchData.InsetBottom;
            int middleWidth = Math.Max(0, Width - left - right);
            int middleHeight = Math.Max(0, Height - top - bottom);

            int x0 = X;
            int x1 = X + left;
            int x2 = x1 + middleWidth;
            int y0 = Y;
            int y1 = Y + bottom;
            int y2 = y1 + middleHeight;

            AddPiece(0, _ninepatchData.BottomLeftTexture, x0, y0, left, bottom);
            AddPiece(1, _ninepatchData.BottomTexture, x1, y0, middleWidth, bottom);
            AddPiece(2, _ninepatchData.BottomRightTexture, x2, y0, right, bottom);
            AddPiece(3, _ninepatchData.CenterLeftTexture, x0, y1, left, middleHeight);
            AddPiece(4, _ninepatchData.CenterTexture, x1, y1, middleWidth, middleHeight);
            AddPiece(5, _ninepatchData.CenterRightTexture, x2, y1, right, middleHeight);
            AddPiece(6, _ninepatchData.TopLeftTexture, x0, y2, left, top);
            AddPiece(7, _ninepatchData.TopTexture, x1, y2, middleWidth, top);
            AddPiece(8, _ninepatchData.TopRightTexture, x2, y2, right, top);
        }

        private void AddPiece(int index, Texture texture, int x, int y, int width, int height)
        {
            // Empty pieces (an inset of 0, or a source region of no size) are left out.
            if (texture == null || width <= 0 || height <= 0 || texture.Width <= 0 || texture.Height <= 0)
            {
                return;
            }

            var quad = _pieces[index];
            quad.Init(x, y, 0, width, height, texture, Color);
            quad.Scale = Scale;
            quad.ComputeVerticesPosition();
            Quads.Add(quad);
        }

        /// <summary>
        /// The content area of a ninepatch. The renderer clips its children to it when
        /// ClipChildren is set, so scrolled lists and paged text do not spill over the frame.
        /// </summary>
        public class NinepatchContent : UiItem
        {
            private readonly Ninepatch _owner;

            public NinepatchContent(Ninepatch owner) : base("content-" + owner.Id, 0, 0, owner.Z, 0, 0, 1, false)
            {
                _owner = owner;
            }

            public Ninepatch Owner => _owner;

            public bool ClipChildren { get; set; }

            public override TextureAtlas TextureAtlas => _owner.TextureAtlas;
        }
    }
}
