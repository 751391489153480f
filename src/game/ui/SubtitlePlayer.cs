/*
 * Turns a parsed subtitle list into timed show and hide callbacks. In dialog mode these move a
 * SubtitleDialog in and out through the displayer; in text mode they pass plain text to it.
 * PrepareSubtitles loads the list and must run before PlaySubtitles, which schedules the
 * callbacks. The owner then drives them by calling Update each frame, and StopSubtitles drops
 * whatever is still pending.
 */
using System;
using System.Collections.Generic;
using game.logger;
using game.text;
using game.timer;

namespace game.ui
{
    public class SubtitlePlayer
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SubtitlePlayer));
        private ISubtitleDisplayer _subtitleDisplayer;

        /// <summary>
        /// Fixed at construction; chooses dialog mode or plain-text mode for every subtitle.
        /// </summary>
        private readonly bool _useDialog;

        /// <summary>
        /// Dialog shown most recently in dialog mode, kept so StopSubtitles can hide it.
        /// </summary>
        private SubtitleDialog _currentDialog;

        private List<Subtitle> _subtitles = new List<Subtitle>();
        private List<TimedCallback> _subtitleCallbacks = new List<TimedCallback>();

        public SubtitlePlayer(bool useDialog)
        {
            _useDialog = useDialog;
        }

        /// <summary>
        /// Replaces any earlier list. Load errors are logged, and true is returned in every case.
        /// </summary>
        public bool PrepareSubtitles(ISubtitleDisplayer subtitleDisplayer, string subtitlePath)
        {
            try
            {
                _subtitleDisplayer = subtitleDisplayer;

                _subtitles.Clear();

                SubtitleParser parser = new SubtitleParser();
                parser.Parse(_subtitles, subtitlePath);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading subtitles");
            }

            return true;
        }

        public void PlaySubtitles()
        {
            // The schedule is rebuilt from empty, so calling this twice does not double the
            // callbacks.
            _subtitleCallbacks.Clear();

            for (var i = 0; i < _subtitles.Count; i++)
            {
                var subtitle = _subtitles[i];
                // The gap check below compares against the next subtitle in list order.
                var nextSubtitle = i < _subtitles.Count - 1 ? _subtitles[i + 1] : null;

                SubtitleDialog subtitleDialog = null;

                if (_useDialog)
                {
                    subtitleDialog = _subtitleDisplayer.GetSubtitle();
                    // Dialog mode fetches and fills one dialog per subtitle now, with text
                    // translated up front and user input turned off.
                    subtitleDialog.Setup(TextManager.Instance.GetText(subtitle.Text), false);

                    _subtitleCallbacks.Add(new TimedCallbackImpl(subtitle.TimeStart, 0, true, () =>
                    {
                        _subtitleDisplayer.ShowSubtitle(subtitleDialog);
                        _currentDialog = subtitleDialog;
                    }));
                }
                else
                {
                    _subtitleCallbacks.Add(new TimedCallbackImpl(subtitle.TimeStart, 0, true, () =>
                    {
                        // In text mode the translation is looked up only when the callback fires.
                        _subtitleDisplayer.ShowSubtitle(TextManager.Instance.GetText(subtitle.Text));
                    }));
                }

                bool skipHide = false;

                if (nextSubtitle != null)
                {
                    // The hide is skipped when the next subtitle starts within 2.5 fade times, so
                    // the next show replaces this one. Example: a FadeTimer of 200 gives 500; an
                    // end at 3000 and a next start at 3400 leave a gap of 400, so no hide.
                    // Overlapping subtitles give a negative gap and also skip it.
                    skipHide = nextSubtitle.TimeStart - subtitle.TimeEnd < UiComponent.FadeTimer * 2.5;
                }

                if (!skipHide)
                {
                    if (_useDialog)
                    {
                        _subtitleCallbacks.Add(new TimedCallbackImpl(subtitle.TimeEnd, 0, true, () =>
                        {
                            _subtitleDisplayer.HideSubtitle(subtitleDialog);
                            _currentDialog = null;
                        }));
                    }
                    else
                    {
                        _subtitleCallbacks.Add(new TimedCallbackImpl(subtitle.TimeEnd, 0, true, () =>
                        {
                            _subtitleDisplayer.HideSubtitle();
                        }));
                    }
                }
            }
        }

        public void StopSubtitles()
        {
            _subtitleCallbacks.Clear();

            if (_currentDialog != null)
            {
                _currentDialog.Hide();
            }
        }

        public void Update(int elapsedMilliseconds)
        {
            // Walking backwards lets RemoveAt drop finished callbacks without skipping the one
            // after.
            for (var i = _subtitleCallbacks.Count - 1; i >= 0; i--)
            {
                TimedCallback timedCallback = _subtitleCallbacks[i];
                if (timedCallback != null)
                {
                    timedCallback.Update(elapsedMilliseconds);
                    if (timedCallback.Done)
                    {
                        _subtitleCallbacks.RemoveAt(i);
                    }
                }
            }
        }
    }
}
