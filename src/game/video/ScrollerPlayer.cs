using System;
using System.Collections.Generic;
using game.logger;
using game.text;
using game.timer;
using game.ui;

namespace game.video
{
    /// <summary>
    /// Shows the scrolling texts of a video at their times, as SubtitlePlayer does for subtitles: a
    /// Scroller is shown at a scroll's start time and hidden once its text has scrolled away, at
    /// its end time if that comes first, or when the scrolls stop. The time is the video's play time, given to Update.
    /// </summary>
    public class ScrollerPlayer
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ScrollerPlayer));

        private IScrollerDisplayer _scrollerDisplayer;

        private readonly List<Scroll> _scrolls = new List<Scroll>();
        private readonly List<TimedCallback> _scrollCallbacks = new List<TimedCallback>();
        private readonly List<Scroller> _shownScrollers = new List<Scroller>();

        /// <summary>
        /// False when the file has no scroll (or could not be read).
        /// </summary>
        public bool PrepareScrolls(IScrollerDisplayer scrollerDisplayer, string scrollPath)
        {
            _scrollerDisplayer = scrollerDisplayer;
            _scrolls.Clear();
            try
            {
                new ScrollerParser().Parse(_scrolls, scrollPath);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading scrolls");
            }
            return _scrolls.Count > 0;
        }

        public void PlayScrolls()
        {
            _scrollCallbacks.Clear();
            _shownScrollers.Clear();

            foreach (Scroll scroll in _scrolls)
            {
                Scroller scroller = new Scroller();
                scroller.Setup(TextManager.Instance.GetText(scroll.Text));
                // Hidden once its last line has scrolled away, if its end time has not come first.
                scroller.FinishedCallback = () =>
                {
                    if (_shownScrollers.Remove(scroller))
                    {
                        _scrollerDisplayer.HideScroller(scroller);
                    }
                };

                _scrollCallbacks.Add(new TimedCallbackImpl(scroll.TimeStart, 0, true, () =>
                {
                    _shownScrollers.Add(scroller);
                    _scrollerDisplayer.ShowScroller(scroller);
                }));

                if (scroll.TimeEnd > scroll.TimeStart)
                {
                    _scrollCallbacks.Add(new TimedCallbackImpl(scroll.TimeEnd, 0, true, () =>
                    {
                        if (_shownScrollers.Remove(scroller))
                        {
                            _scrollerDisplayer.HideScroller(scroller);
                        }
                    }));
                }
            }
        }

        /// <summary>
        /// Pending shows and hides are dropped and the scrollers still shown are hidden.
        /// </summary>
        public void StopScrolls()
        {
            _scrollCallbacks.Clear();
            for (int i = _shownScrollers.Count - 1; i >= 0; i--)
            {
                _scrollerDisplayer.HideScroller(_shownScrollers[i]);
            }
            _shownScrollers.Clear();
        }

        public void Update(int elapsedMilliseconds)
        {
            for (int i = _scrollCallbacks.Count - 1; i >= 0; i--)
            {
                TimedCallback timedCallback = _scrollCallbacks[i];
                timedCallback.Update(elapsedMilliseconds);
                if (timedCallback.Done)
                {
                    _scrollCallbacks.RemoveAt(i);
                }
            }
        }
    }
}
