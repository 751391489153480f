using game.font;
using game.item;
using game.ninepatch;
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;

namespace game.ui.control.menu.level
{
    /// <summary>
    /// A cell of the in-game inventory: a square box holding an item's icon, with the quantity in
    /// its corner when more than one is owned. An empty cell shows the box only.
    /// </summary>
    public class ItemSlot : Ninepatch
    {
        private static readonly int IconPadding = 2;

        private readonly Image _icon;
        private readonly Label _quantityLabel;
        private Item _item;
        private bool _selected;

        public ItemSlot(string id, NinepatchData ninepatchData, BitmapFontData font, int size)
            : base(id, ninepatchData, 0, 0, 0, size, size)
        {
            ColorSet(UiItem.Pink);

            _icon = new Image("icon-" + id, null, IconPadding, IconPadding, 0);
            AddChildComponent(_icon);

            _quantityLabel = new Label("quantity-" + id, font, "");
            _quantityLabel.ColorSet(Color.White);
            _quantityLabel.SetShadow(Color.Black);
            AddChildComponent(_quantityLabel);

            // The cell takes pointer input itself.
            BroadcastEventsToChildren = false;
        }

        public Item Item
        {
            get => _item;
            set
            {
                _item = value;
                var texture = _item != null ? TextureManager.Instance.GetTexture(_item.Texture) : null;
                _icon.Texture = texture;
                int iconSize = ContentItem.Width - IconPadding * 2;
                if (texture != null)
                {
                    // The icon is fitted in the cell, keeping its proportions.
                    float zoom = System.Math.Min((float) iconSize / texture.Width, (float) iconSize / texture.Height);
                    _icon.Width = (int) (texture.Width * zoom);
                    _icon.Height = (int) (texture.Height * zoom);
                    _icon.X = (ContentItem.Width - _icon.Width) / 2;
                    _icon.Y = (ContentItem.Height - _icon.Height) / 2;
                }

                _icon.Visible = texture != null;
                _quantityLabel.Text = _item != null && _item.Quantity > 1 ? _item.Quantity.ToString() : "";
                _quantityLabel.UpdateGeometry(0);
                _quantityLabel.X = ContentItem.Width - _quantityLabel.Width;
                _quantityLabel.Y = 0;
            }
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                ColorSet(_selected ? UiItem.Blue2 : UiItem.Pink);
            }
        }
    }
}
