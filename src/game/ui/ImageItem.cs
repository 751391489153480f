using game.input;
using game.ninepatch;
using game.text;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// One gallery entry: a pink row as wide as the gallery list, holding the picture's caption.
    /// Hovering or pressing selects it; a click or a tap opens the picture full screen.
    /// </summary>
    public partial class ImageItem
    {
        public ImageItem(ImagesScreen screen, string name, int index)
            : base("image-item-" + name, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 0,
                screen.ContentNinepatch.ContentItem.Width, 0)
        {
            _name = name;
            _index = index;

            // One text line with padding above and below, plus the frame insets.
            Height = screen.simpleFont.UiHeight + CONTENT_PADDING * 2 + NinepatchData.InsetTop + NinepatchData.InsetBottom;
            ColorSet(Pink);

            var caption = new Label(name + "-caption", screen.simpleFont, TextManager.Instance.GetText(name), CONTENT_PADDING, CONTENT_PADDING);
            caption.ColorSet(Color.White);
            AddChildComponent(caption);
            UpdateGeometry(0);

            // The row takes the pointer and touch events itself; the caption gets none.
            BroadcastEventsToChildren = false;

            MouseListener = new MouseAdapter
            {
                MouseEnteredAction = evnt => screen.SelectItem(this, false),
                MouseClickedAction = evnt => screen.ShowImage(this)
            };

            TouchListener = new TouchAdapter
            {
                TouchPressedAction = evnt => screen.SelectItem(this, false),
                TouchReleasedAction = evnt => screen.ShowImage(this)
            };
        }

        public int Index => _index;
    }
}
