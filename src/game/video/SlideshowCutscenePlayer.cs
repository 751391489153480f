/*
 * Plays a cutscene as a series of still textures while the video's soundtrack, subtitles and
 * scrolls run. PlayCutscene looks up the parsed video by its lowercased id. Start then loads the
 * slides, sets the length from the texts, starts the audio, registers input listeners and freezes
 * the game UI. Update advances time, drives the text players and decides when the cutscene ends,
 * while Draw picks the slide from elapsed time over the duration. EndCutscene undoes Start's setup
 * and calls the stored callback once; Abort and the skip inputs only set a flag that the next
 * Update acts on.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.input;
using game.logger;
using game.sound;
using game.timer;
using game.ui;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.video
{
    /// <summary>
    /// Cutscene player for when videos cannot be played: it shows the video's still pictures
    /// ("media/video/&lt;file&gt;_1", "_2", ... textures, evenly spread over the cutscene; the
    /// background colour alone if there are none) with the video's soundtrack, subtitles and
    /// scrolls. The cutscene lasts as long as its soundtrack plays, or else until the last subtitle
    /// or scroll has ended (at least DefaultDuration). Skipping works as in the video player.
    /// </summary>
    public class SlideshowCutscenePlayer : CutscenePlayer, ISubtitleDisplayer, IScrollerDisplayer, IKeyListener, IGamepadListener, ITouchListener
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(SlideshowCutscenePlayer));

        /// <summary>
        /// Length of a cutscene whose soundtrack does not play and whose texts tell no end.
        /// </summary>
        public static int DefaultDuration = 3000;

        /// <summary>
        /// Skipping is refused before this much of the cutscene has played.
        /// </summary>
        private const int SkipAllowedAfter = 2000;

        /// <summary>
        /// Still pictures looked for per video; the first one missing ends the list.
        /// </summary>
        private const int MaxSlides = 64;

        /// <summary>
        /// Video descriptors filled in Initialize. A requested id is lowercased before the lookup,
        /// so only lowercase keys can ever match.
        /// </summary>
        private readonly Dictionary<string, Video> _videos = new Dictionary<string, Video>();
        /// <summary>
        /// Textures of the current cutscene in display order, cleared on each start and end.
        /// </summary>
        private readonly List<Texture2D> _slides = new List<Texture2D>();

        private SpriteBatch _spriteBatch;
        /// <summary>
        /// Window size from the last Resize with its origin at 0,0; slides are fitted into it.
        /// </summary>
        private Rectangle _bounds;

        private Video _video;
        private Action _callback;
        private SubtitlePlayer _subtitlePlayer;
        private ScrollerPlayer _scrollerPlayer;

        /// <summary>
        /// Milliseconds played since Start, summed from the game timer.
        /// </summary>
        private int _elapsed;
        /// <summary>
        /// The larger of DefaultDuration and the last text end, in ms. It spaces the slides, and it
        /// ends the cutscene only when the soundtrack is never heard.
        /// </summary>
        private int _duration;
        private bool _audioStarted;
        /// <summary>
        /// Becomes true the first frame the music channel is seen playing; from then on, that
        /// channel stopping is what ends the cutscene.
        /// </summary>
        private bool _audioSeenPlaying;
        /// <summary>
        /// Set by Abort or by an allowed skip, and consumed by the next Update while playing.
        /// </summary>
        private bool _requestStop;

        public override void Initialize()
        {
            base.Initialize();
            // Failures are only logged. If parsing throws, the sprite batch is not created either;
            // later requests then find no video, and Draw returns before drawing slides.
            try
            {
                new VideoParser().Parse(_videos);
                _spriteBatch = new SpriteBatch(GraphicsDevice);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while initializing the slideshow player");
            }
        }

        public override void Resize(Rectangle windowRectangle)
        {
            base.Resize(windowRectangle);
            _bounds = new Rectangle(0, 0, windowRectangle.Width, windowRectangle.Height);
        }

        public override bool PlayCutscene(string id, Action callback)
        {
            Logger.Info("Request playing slideshow {0}", id);
            _callback = callback;

            try
            {
                // The video is marked watched before the lookup, so even an id that cannot be
                // played is recorded.
                CutsceneComponent.Instance.SetVideoWatched(id);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while saving watched video");
            }

            try
            {
                // A null id, or one that is not found, falls through to the failure path below.
                if (id != null && _videos.TryGetValue(id.ToLowerInvariant(), out Video video))
                {
                    Start(video);
                    return true;
                }
                Logger.Error("Video {0} not found", id);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to play slideshow {0}", id);
            }

            // As the video player does: a cutscene that cannot play still ends, and calls back.
            TimerComponent.Instance.AddTimedCallback(100, EndCutscene);
            // False is returned, while EndCutscene still runs after 100 ms; this also resets
            // listeners, freeze and flags left by a Start that threw midway.
            return false;
        }

        private void Start(Video video)
        {
            // The player is reused across cutscenes, so all per-cutscene state is reset here.
            _video = video;
            _elapsed = 0;
            _requestStop = false;
            _audioStarted = false;
            _audioSeenPlaying = false;

            LoadSlides(video);

            // Latest end time in ms over subtitles and scrolls, used to size the cutscene.
            int textsEnd = 0;
            _subtitlePlayer = new SubtitlePlayer(true);
            _scrollerPlayer = new ScrollerPlayer();
            if (video.Subtitles != null)
            {
                // One path serves both subtitles and scrolls: Subtitles "x" gives
                // {ContentDirectory}/media/{FOLDER_VIDEO}/x.
                string path = string.Format("{0}/media/{1}/{2}", SettingsGlobal.ContentDirectory, CutsceneComponent.FOLDER_VIDEO, video.Subtitles);
                // Subtitles and scrolls sit in separate try blocks, so a failure in one does not
                // skip the other.
                try
                {
                    _subtitlePlayer.PrepareSubtitles(this, path);
                    // The file is parsed again into a local list only to read the end times.
                    var subtitles = new List<Subtitle>();
                    new SubtitleParser().Parse(subtitles, path);
                    subtitles.ForEach(subtitle => textsEnd = Math.Max(textsEnd, subtitle.TimeEnd));
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while preparing subtitles");
                }
                try
                {
                    _scrollerPlayer.PrepareScrolls(this, path);
                    var scrolls = new List<Scroll>();
                    new ScrollerParser().Parse(scrolls, path);
                    // A scroll counts by the later of its start and end, so one whose end is 0
                    // still stretches the cutscene to its start.
                    scrolls.ForEach(scroll => textsEnd = Math.Max(textsEnd, Math.Max(scroll.TimeStart, scroll.TimeEnd)));
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error while preparing scrolls");
                }
            }
            // A last subtitle ending at 5200 ms gives 5200. Texts ending by 1500 ms, or no texts
            // at all, give DefaultDuration, 3000.
            _duration = Math.Max(DefaultDuration, textsEnd);

            // Any playing sound is stopped before the soundtrack starts.
            SoundMusicComponent.Instance.StopAll(false);
            // With music turned off or no audio file, _audioStarted stays false and _duration
            // alone decides the end.
            if (SoundMusicComponent.Instance.PlayMusic)
            {
                MusicPlay musicPlay = new MusicPlay
                {
                    Music = new Music(video.VideoFile, null, video.AudioFile, CutsceneComponent.FOLDER_VIDEO),
                    Channel = SoundMusicComponent.CHANNEL_MUSIC_1,
                    Loop = false,
                    Volume = 1f,
                    Paused = false
                };
                if (musicPlay.Music.IsExisting)
                {
                    SoundMusicComponent.Instance.Play(musicPlay, 0, null);
                    _audioStarted = true;
                }
            }

            _subtitlePlayer.PlaySubtitles();
            _scrollerPlayer.PlayScrolls();

            // Added here and removed in EndCutscene; through these listeners the skip inputs
            // arrive.
            KeyboardManager.Instance.AddListener(this);
            GamepadManager.Instance.AddListener(this);
            TouchManager.Instance.AddListener(this);

            IsPlaying = true;
            // Time scaling is disallowed for the cutscene and allowed again as EndCutscene's last
            // step.
            MonogameComponent.GAME.TimeFactorAllowed = false;

            CutsceneComponent.Instance.Enabled = true;
            CutsceneComponent.Instance.Visible = true;

            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
            UiComponent.Instance.ForceHideCurrentComponent();
            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
        }

        private void LoadSlides(Video video)
        {
            _slides.Clear();
            // Numbered assets are tried in turn up to MaxSlides: for VideoFile "x", with x_1.xnb
            // and x_2.xnb present and no x_3.xnb, the list holds two slides.
            for (int n = 1; n <= MaxSlides; n++)
            {
                string asset = string.Format("{0}/media/{1}/{2}_{3}", SettingsGlobal.ContentDirectory, CutsceneComponent.FOLDER_VIDEO, video.VideoFile, n);
                // Existence is checked on the .xnb file, while ContentManager.Load takes the asset
                // name without its extension.
                if (!FileUtil.FileExists(asset + ".xnb", logNotExisting: false))
                {
                    break;
                }
                try
                {
                    _slides.Add(ContentManager.Load<Texture2D>(asset));
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Error while loading slide {0}", asset);
                    // A slide that fails to load ends the list like a missing one, so the slides
                    // after it are never shown.
                    break;
                }
            }
            Logger.Debug("{0} slides for {1}", _slides.Count, video.VideoFile);
        }

        /// <summary>
        /// Clearing the callback means an aborted cutscene never calls back. The teardown itself
        /// waits for the next Update, and true is returned even when nothing plays.
        /// </summary>
        public override bool Abort()
        {
            _callback = null;
            _requestStop = true;
            return true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!IsPlaying)
            {
                return;
            }

            // Both the elapsed total and the text players use GameTimer's milliseconds, not
            // gameTime.
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;
            _elapsed += elapsedMilliseconds;
            _subtitlePlayer?.Update(elapsedMilliseconds);
            _scrollerPlayer?.Update(elapsedMilliseconds);

            // Checked only when this player started the soundtrack, so a silent cutscene never
            // waits on the music channel.
            bool audioPlaying = _audioStarted && SoundMusicComponent.Instance.IsMusicChannelPlaying(SoundMusicComponent.CHANNEL_MUSIC_1);
            _audioSeenPlaying |= audioPlaying;
            // The soundtrack sets the length once it is heard; a silent player falls back on the texts.
            bool ended = _audioSeenPlaying ? !audioPlaying : _elapsed >= _duration;

            // If the soundtrack is heard and stops at 41000 ms, the cutscene ends then even though
            // _duration is 3000. If it is never heard, the end comes once _elapsed reaches 3000.
            // The flag is cleared first so a stop is handled once.
            if (_requestStop || ended)
            {
                _requestStop = false;
                EndCutscene();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (!IsPlaying || _video == null)
            {
                return;
            }

            GraphicsDevice.Clear(_video.BackgroundColor);
            if (_slides.Count == 0 || _spriteBatch == null)
            {
                return;
            }

            // Slides take equal shares of _duration: with 4 slides and _duration 8000, elapsed
            // 4500 gives 4500*4/8000 = 2, the third slide. Past _duration the index stays on the
            // last slide. The long product keeps the multiplication from overflowing, and Math.Max
            // guards a zero duration.
            int index = Math.Min(_slides.Count - 1, (int)((long)_elapsed * _slides.Count / Math.Max(1, _duration)));
            Texture2D slide = _slides[index];

            // Letterboxed: the whole picture fits, centred.
            float ratio = Math.Min(_bounds.Width / (float)slide.Width, _bounds.Height / (float)slide.Height);
            // A 1280x720 slide in a 1920x1200 window gives a ratio of min(1.5, 1.667) = 1.5, so it
            // is drawn at 1920x1080 with a vertical offset of 60.
            int width = (int)(slide.Width * ratio);
            int height = (int)(slide.Height * ratio);
            var destination = new Rectangle((_bounds.Width - width) / 2, (_bounds.Height - height) / 2, width, height);

            _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            _spriteBatch.Draw(slide, destination, Color.White);
            _spriteBatch.End();
        }

        /// <summary>
        /// Also runs from the PlayCutscene timer without any Start; the null-conditional calls
        /// cover text players that were never created.
        /// </summary>
        private void EndCutscene()
        {
            Logger.Debug(" > End of slideshow");

            _subtitlePlayer?.StopSubtitles();
            _scrollerPlayer?.StopScrolls();

            KeyboardManager.Instance.RemoveListener(this);
            GamepadManager.Instance.RemoveListener(this);
            TouchManager.Instance.RemoveListener(this);

            SoundMusicComponent.Instance.StopAll(false);

            CutsceneComponent.Instance.Enabled = false;
            CutsceneComponent.Instance.Visible = false;

            _slides.Clear();
            _video = null;
            IsPlaying = false;

            // The UI is unfrozen before the callback runs.
            UiComponent.Instance.UnfreezeGame();

            // The field is cleared before the call, so a callback that starts another cutscene
            // keeps its new callback and this one is never called twice.
            Action callback = _callback;
            _callback = null;
            callback?.Invoke();

            MonogameComponent.GAME.TimeFactorAllowed = true;
        }

        #region ISubtitleDisplayer
        public SubtitleDialog GetSubtitle()
        {
            return UiComponent.Instance.GetSubtitleDialog();
        }

        public void ShowSubtitle(SubtitleDialog dialog)
        {
            // The text and its shadow start their reveal with the same arguments, so the two stay
            // aligned.
            dialog.DisplayCallback = () => {
                dialog.TextBitmapText.StartReveal(0, Dialog.DefaultLineCount, 0);
                dialog.TextShadowBitmapText.StartReveal(0, Dialog.DefaultLineCount, 0);
            };
            UiComponent.Instance.ShowComponent(dialog);
        }

        public void HideSubtitle(SubtitleDialog dialog)
        {
            // Hides whatever UI component is current, not specifically this dialog; the same holds
            // for HideScroller.
            UiComponent.Instance.HideCurrentComponent();
        }

        /// <summary>
        /// The plain-text overloads do nothing here; only dialog subtitles are shown.
        /// </summary>
        public void ShowSubtitle(string text)
        {
        }

        public void HideSubtitle()
        {
        }
        #endregion

        #region IScrollerDisplayer
        public void ShowScroller(Scroller scroller)
        {
            UiComponent.Instance.ShowComponent(scroller);
        }

        public void HideScroller(Scroller scroller)
        {
            UiComponent.Instance.HideCurrentComponent();
        }
        #endregion

        #region input: skip

        private void RequestStop()
        {
            // A skip inside the first SkipAllowedAfter (2000) ms is dropped, not deferred: a key
            // released at 1500 ms does nothing.
            if (_elapsed < SkipAllowedAfter)
            {
                Logger.Debug("Requesting stop canceled - too little time has passed");
                return;
            }
            Logger.Debug("Requesting stop");
            _requestStop = true;
        }

        public void KeyPressed(KeyEvent e)
        {
        }

        public void KeyLongPressed(KeyEvent e)
        {
        }

        /// <summary>
        /// Skipping comes from releasing the menu key, long-pressing the UI back button, or holding
        /// a touch.
        /// </summary>
        public void KeyReleased(KeyEvent e)
        {
            if (InputComponent.KEY_MENU.IsTriggeredFor(e))
            {
                RequestStop();
            }
        }

        public void ButtonPressed(GamepadEvent gamepadEvent)
        {
        }

        public void ButtonLongPressed(GamepadEvent gamepadEvent)
        {
            if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
            {
                RequestStop();
            }
        }

        public void ButtonReleased(GamepadEvent gamepadEvent)
        {
        }

        public void TouchPressed(TouchEvent e)
        {
        }

        public void TouchHold(TouchEvent e)
        {
            RequestStop();
        }

        public void TouchReleased(TouchEvent e)
        {
        }

        public void TouchTapped(TouchEvent e)
        {
        }

        public void TouchDoubleTapped(TouchEvent e)
        {
        }

        public void TouchScrolled(TouchEvent e)
        {
        }

        #endregion
    }
}
