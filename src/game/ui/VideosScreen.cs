using System;
using System.Collections.Generic;
using System.Linq;
using game.input;
using game.logger;
using game.ninepatch;
using game.sound;
using game.text;
using game.ui.control.menu;
using game.video;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// A list of videos of the extras (the video club, the story cutscenes): one row per video,
    /// scrolled to keep the highlighted row in view, for the videos already watched. Using a row
    /// plays the video; the list comes back when it ends.
    /// </summary>
    public class VideosScreen : MenuScreen
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideosScreen));

        private static readonly int MenuWidth = 260;
        private static readonly int MenuHeight = 210;
        private static readonly int ItemPadding = 1;

        private readonly Ninepatch _list;
        private readonly List<TextButton> _items = new List<TextButton>();
        private readonly SoundFx _soundHover;
        private readonly SoundFx _soundUse;
        private int _scroll;

        public VideosScreen() : base("videos-container", "button.videoclub", "ui_ico_videoclub", "ui_start_background_videoclub", MenuWidth, MenuHeight)
        {
            _soundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
            _soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");
            // The lists belong to the extras, where closing goes back.
            CloseCallback = () => UiComponent.Instance.ShowExtrasMenu();

            int listY = ContentAreaBottom;
            _list = new Ninepatch("videos-list", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), ContentPadding, listY, DefaultZ,
                ContentAreaWidth, ContentAreaTop - listY);
            Menu.AddChildComponent(_list);

            _list.MouseListener = new MouseAdapter
            {
                MouseScrolledAction = evnt =>
                {
                    if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
                    {
                        Scroll(evnt.ScrollVDiff > 0 ? RowHeight : -RowHeight);
                    }
                }
            };
        }

        private int RowHeight => SimpleFont.UiHeight + BoxPink.InsetTop + BoxPink.InsetBottom;

        /// <summary>
        /// Sets the title, the pictures and the videos listed; the text of a row is the text of the
        /// video id.
        /// </summary>
        public void Init(string titleKey, string iconTexture, string backgroundTexture, List<string> videos)
        {
            SetTitle(titleKey, iconTexture, backgroundTexture);

            _list.RemoveAllChildComponent();
            _items.Clear();
            Navigator.Clear();

            // A video is listed once it has been watched.
            foreach (var video in videos.Where(CutsceneComponent.Instance.IsVideoWatched))
            {
                var id = video;
                var item = new TextButton("video-" + id, BoxPink, BoxBlue, TextManager.Instance.GetText(id), SimpleFont,
                    Color.White, Blue, 0, 0, 0, _list.ContentItem.Width, RowHeight);
                item.Callback = () => PlayVideo(id);
                item.SoundHover = _soundHover;
                item.SoundUse = _soundUse;
                _list.AddChildComponent(item);
                _items.Add(item);
                Navigator.Add(item);
            }

            Navigator.Add(CloseButton);
            _scroll = 0;
            LayoutItems();
        }

        private void PlayVideo(string id)
        {
            Logger.Info("Playing video {0} from the extras", id);
            var player = CutsceneComponent.Instance.CutscenePlayer;
            if (player == null || !player.PlayCutscene(id, () => UiComponent.Instance.ShowComponent(this)))
            {
                Logger.Warn("Video {0} could not be played", id);
            }
        }

        /// <summary>
        /// Rows go down from the top of the list, moved up by the scroll. Rows out of the list are
        /// clipped, and get no pointer input since the list passes it only while the pointer is
        /// inside.
        /// </summary>
        private void LayoutItems()
        {
            int y = _list.ContentItem.Height - RowHeight + _scroll;
            foreach (var item in _items)
            {
                item.X = 0;
                item.Y = y;
                y -= RowHeight + ItemPadding;
            }
        }

        private int MaxScroll => Math.Max(0, _items.Count * (RowHeight + ItemPadding) - ItemPadding - _list.ContentItem.Height);

        private void Scroll(int delta)
        {
            _scroll = Math.Clamp(_scroll + delta, 0, MaxScroll);
            LayoutItems();
        }

        private void ScrollToSelected()
        {
            int index = Navigator.SelectedIndex;
            if (index < 0 || index >= _items.Count)
            {
                return;
            }

            int top = index * (RowHeight + ItemPadding);
            int bottom = top + RowHeight;
            if (top < _scroll)
            {
                _scroll = top;
            }
            else if (bottom > _scroll + _list.ContentItem.Height)
            {
                _scroll = bottom - _list.ContentItem.Height;
            }

            Scroll(0);
        }

        protected override bool OnKeyPressed(KeyEvent e)
        {
            if (Navigator.HandleKey(e))
            {
                ScrollToSelected();
            }

            return true;
        }

        protected override bool OnButtonPressed(GamepadEvent gamepadEvent)
        {
            if (Navigator.HandleButton(gamepadEvent))
            {
                ScrollToSelected();
            }

            return true;
        }

        public override void Display()
        {
            LayoutItems();
            base.Display();
            ScrollToSelected();
        }
    }
}
