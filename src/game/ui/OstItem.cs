using game.input;
using game.ninepatch;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// One soundtrack row: the track name on the left and a play marker on the right, shown while
    /// the track plays. Hovering or pressing selects it; a click or a tap plays it.
    /// </summary>
    public partial class OstItem
    {
        private static readonly string PlayMarker = "<<";

        public OstItem(OstScreen screen, string musicName, int index)
            : base("ost-item-" + musicName, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 0,
                screen.ContentNinepatch.ContentItem.Width, 0)
        {
            _musicName = musicName;
            _index = index;

            Height = screen.SimpleFont.UiHeight + CONTENT_PADDING * 2 + NinepatchData.InsetTop + NinepatchData.InsetBottom;
            ColorSet(Pink, false);

            // Track ids use underscores between words; the list shows them as spaces.
            var nameLabel = new Label(musicName + "-name", screen.SimpleFont, string.Format("{0}. {1}", index + 1, musicName.Replace('_', ' ')),
                CONTENT_PADDING, CONTENT_PADDING);
            nameLabel.ColorSet(Color.White, false);
            AddChildComponent(nameLabel);

            _playLabel = new Label(musicName + "-play", screen.SimpleFont, PlayMarker, 0, CONTENT_PADDING);
            _playLabel.X = ContentItem.Width - _playLabel.Width - CONTENT_PADDING;
            _playLabel.ColorSet(Color.White, false);
            _playLabel.Visible = false;
            AddChildComponent(_playLabel);
            UpdateGeometry(0);

            BroadcastEventsToChildren = false;

            MouseListener = new MouseAdapter
            {
                MouseEnteredAction = evnt => screen.SelectItem(this, false),
                MouseClickedAction = evnt => screen.PlayItem(this, false)
            };

            TouchListener = new TouchAdapter
            {
                TouchPressedAction = evnt => screen.SelectItem(this, false),
                TouchReleasedAction = evnt => screen.PlayItem(this, false)
            };
        }
    }
}
