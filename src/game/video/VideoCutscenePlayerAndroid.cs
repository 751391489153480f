/*
 * Plays cutscene videos on Android by stacking native views over the game activity: a SurfaceView
 * fed by a MediaPlayer, an optional subtitle strip and an optional scrolling-text overlay.
 * PlayCutscene looks up an id in the table VideoParser fills at Initialize, or streams an https
 * id, then builds the player and views and sets REQUEST_START. Update runs the state machine on
 * the game loop: REQUEST_START, PLAYING and PAUSED, FINISHED, then END, which calls EndCutscene
 * for teardown and the callback. Input handlers only set request flags that Update consumes;
 * losing the surface pauses the player directly.
 */
using Android.App;
using Android.Content.Res;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using game.input;
using game.logger;
using game.sound;
using game.timer;
using game.ui;
using game.util;
using game.font;
using game.manager;
using game.ability.behavior;
using Android.Net;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;
using Orientation = Android.Widget.Orientation;
using KeyEvent = game.input.KeyEvent;
using Scroller = game.ui.Scroller;
using System.IO;
using System.Threading;
using game.common;

namespace game.video
{
    public class VideoCutscenePlayerAndroid : CutscenePlayer, ISubtitleDisplayer, IScrollerDisplayer, IAllInputListener
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideoCutscenePlayerAndroid));

        /// <summary>
        /// Filled once by VideoParser in Initialize. PlayCutscene looks ids up lowercased, so keys
        /// are expected in lowercase.
        /// </summary>
        private readonly Dictionary<string, Video> _videos = new Dictionary<string, Video>();
        private Video _video;
        private Action _videoCallback;
        /// <summary>
        /// Drives every branch of Update. END has no branch, so once it is reached Update does
        /// nothing until the next PlayCutscene.
        /// </summary>
        private VideoState _videoState;

        private VideoView _videoView;
        private MediaPlayer _mediaPlayer;
        private ISurfaceHolder _holder;

        private SubtitlePlayer _subtitlePlayer;
        private FrameLayout _subtitleContainer;
        private TextView _subtitleViewTop;
        private TextView _subtitleViewMiddle;
        private TextView _subtitleViewBottom;

        private AndroidScrollPlayer _scrollPlayer;
        private FrameLayout _scrollContainer;

        /// <summary>
        /// Set by the input callbacks and cleared by Update when it acts on them. In PLAYING it
        /// means pause; in PAUSED it means resume.
        /// </summary>
        private bool _requestPause = false;
        /// <summary>
        /// Honoured only while the state is PLAYING or PAUSED, where stop is checked before pause.
        /// If both flags are set in the same frame, the video stops.
        /// </summary>
        private bool _requestStop = false;

        /// <summary>
        /// Counts playing time only; it is reset when playback starts. Key and gamepad requests are
        /// ignored while it is under 2000 ms.
        /// </summary>
        private double _videoPlayerTotalElapsedMilliseconds = 0;

        public override void Initialize()
        {
            base.Initialize();

            try
            {
                // A parse failure is only logged, so later lookups can miss and PlayCutscene then
                // reports the video as not found.
                new game.video.VideoParser().Parse(_videos);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while initializing Video player");
            }
        }

        public override void Resize(Rectangle windowRectangle)
        {
        }

        public override void Reset()
        {
            Logger.Warn("Not Implemented");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Waits for the VideoView to report its surface before attaching the player and
            // starting it.
            if (_videoState == VideoState.REQUEST_START)
            {
                if (!_mediaPlayer.IsPlaying == _videoView.SurfaceReady)
                {
                    Logger.Debug("> Changing state to Playing");

                    if (_subtitlePlayer != null)
                    {
                        _subtitlePlayer.PlaySubtitles();
                    }

                    // The player needs a display before Start; attaching also clears
                    // SurfaceJustCreated.
                    AttachMediaPlayerToView();
                    // Video sound plays at a third of the maximum music volume on both channels; a
                    // maximum of 0.9 gives 0.3.
                    _mediaPlayer.SetVolume(SoundMusicComponent.Instance.MaxMusicVolume / 3f, SoundMusicComponent.Instance.MaxMusicVolume / 3f);
                    _mediaPlayer.Start();
                    
                    // Listeners are registered only once playback has really begun, and
                    // EndCutscene removes them again.
                    KeyboardManager.Instance.AddListener(this);
                    GamepadManager.Instance.AddListener(this);
                    TouchManager.Instance.AddListener(this);
                    
                    Inputable = true;
                    _videoState = VideoState.PLAYING;
                    // Restarting the count here makes the 2000 ms input guard run from the first
                    // played frame.
                    _videoPlayerTotalElapsedMilliseconds = 0;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                }
            }
            else if (_videoState == VideoState.PLAYING)
            {
                // Turned off on every playing frame and turned back on only at the end of
                // EndCutscene.
                MonogameComponent.GAME.TimeFactorAllowed = false;

                // The player stops reporting IsPlaying when the media completes, which ends the
                // cutscene on the next frame through FINISHED.
                if (!_mediaPlayer.IsPlaying)
                {
                    Logger.Debug("Changed state to STOPPED");
                    _videoState = VideoState.FINISHED;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                }
                else
                {
                    // The same per-frame elapsed time drives the subtitle and scroll timelines, so
                    // they pause whenever this branch is skipped.
                    _videoPlayerTotalElapsedMilliseconds += GameTimer.ElapsedMilliseconds;

                    if (_subtitlePlayer != null)
                    {
                        _subtitlePlayer.Update(GameTimer.ElapsedMilliseconds);
                    }

                    if (_scrollPlayer != null)
                    {
                        _scrollPlayer.Update(GameTimer.ElapsedMilliseconds);
                    }
                }

                if (_videoState == VideoState.PLAYING)
                {
                    try
                    {
                        // Letterboxes the video: it fills the view's width, takes its height from
                        // the aspect ratio and is centred vertically. A 1920x1080 video in a
                        // 2400-wide view gets height 1350; in a 1600-high window, offsetY is (1600
                        // - 1350) / 2 = 125.
                        float videoRatio = (float)_mediaPlayer.VideoWidth / (float)_mediaPlayer.VideoHeight;

                        int holderWidth = _videoView.Width;
                        int holderHeight = (int)(_videoView.Width / videoRatio);
                        _videoView.Holder.SetFixedSize(holderWidth, holderHeight);

                        float offsetY = (DisplayManager.Instance.GameWindow.ClientBounds.Height - holderHeight) / 2f;
                        _videoView.SetX(0);
                        // The view is only moved when its offset actually changes, which keeps the
                        // log to real changes.
                        if (_videoView.GetY() != offsetY)
                        {
                            Logger.Info("Y OFFSET changed : {0} -> {1}", _videoView.GetY(), offsetY);
                            _videoView.SetY(offsetY);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while centering video view");
                    }

                    // Stop is checked before pause, and each returns at once, so one request is
                    // handled per frame.
                    if (_requestStop)
                    {
                        _requestStop = false;
                        Logger.Debug(" > Video Stop requested");

                        _mediaPlayer.Stop();
                        
                        Logger.Debug("Changed state to STOPPED");
                        _videoState = VideoState.FINISHED;
                        Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                        return;
                    }
                    
                    if (_requestPause)
                    {
                        _requestPause = false;
                        Logger.Debug(" > Video Pause requested");
                        _mediaPlayer.Pause();
                        // Set while paused and cleared again on resume and in EndCutscene.
                        TimerComponent.Instance.OnlyImportant = true;
                        
                        _videoState = VideoState.PAUSED;
                        return;
                    }
                }
            }
            else if (_videoState == VideoState.PAUSED)
            {
                // A surface destroyed while paused is replaced later by a new one. The player is
                // attached to the new one, and the pause flag is set so that the resume step below
                // restarts playback in this same frame.
                if (_videoView.SurfaceJustCreated)
                {
                    Logger.Debug("Surface has been destroyed and recreated - resuming playing");
                    AttachMediaPlayerToView();

                    _requestPause = true;
                }

                // A stop while paused skips PLAYING and goes straight to FINISHED.
                if (_requestStop)
                {
                    _requestStop = false;
                    Logger.Debug(" > Video Stop requested");
                    _mediaPlayer.Stop();
                    _videoState = VideoState.FINISHED;
                    return;
                }
                    
                if (_requestPause)
                {
                    _requestPause = false;
                    Logger.Debug(" > Video Resume requested");
                    _mediaPlayer.Start();
                    TimerComponent.Instance.OnlyImportant = false;

                    _videoState = VideoState.PLAYING;
                    return;
                }
            }
            else if (_videoState == VideoState.FINISHED)
            {
                // Moving to END before the cleanup lets DetachedMediaPlayerFromView ignore the
                // surface loss caused by removing the view.
                _videoState = VideoState.END;
                Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                EndCutscene();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Only the game's backbuffer is cleared; the video and overlays are native views drawn
            // above it.
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);
        }

        public override bool PlayCutscene(string id, Action callback)
        {
            Logger.Info("Request playing video {0}", id.ToLowerInvariant());
            try
            {
                // The video is marked as watched before its id is checked, so an unknown id is
                // recorded too.
                CutsceneComponent.Instance.SetVideoWatched(id);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while saving watched video");
            }
            
            Thread.Sleep(100);
            
            // The callback is stored first, so the failure path, which still calls EndCutscene,
            // also runs it.
            _videoCallback = callback;

            try
            {
                // Ids starting with "https" skip the table and are streamed from that address.
                var isWebLink = id.StartsWith("https");
                if (_videos.TryGetValue(id.ToLowerInvariant(), out Video video) || isWebLink)
                {
                    _mediaPlayer = new MediaPlayer();
                    // One listener object receives every player callback; it only logs and does
                    // not change the state.
                    MediaListener listener = new MediaListener(Logger);
                    _mediaPlayer.SetOnInfoListener(listener);
                    _mediaPlayer.SetOnPreparedListener(listener);
                    _mediaPlayer.SetOnVideoSizeChangedListener(listener);
                    _mediaPlayer.SetOnCompletionListener(listener);
                    _mediaPlayer.SetOnErrorListener(listener);
                    
                    if (isWebLink)
                    {
                        _mediaPlayer.SetDataSource(Application.Context, global::Android.Net.Uri.Parse(id));
                    } else {
                        Microsoft.Xna.Framework.Media.Video videoXna = null;
                        try
                        {
                            // The asset path is "<content dir>/media/video/<VideoFile> - sound".
                            // If loading fails and the file exists, the load is retried once after
                            // 500 ms. If it does not exist, the "cutscene_01" video is played
                            // instead. A second failure falls to the outer catch.
                            videoXna = ContentManager.Load<Microsoft.Xna.Framework.Media.Video>(string.Format("{0}/media/video/{1} - sound", 
                                SettingsGlobal.ContentDirectory, video.VideoFile));
                            Logger.Info("Video file is {0}", videoXna.FileName);
                        }
                        catch (Exception e)
                        {
                            Logger.Info(e, "Error when loading video {0}", video.VideoFile);

                            var videoXnaFound = FileUtil.FileExists(string.Format("{0}/media/video/{1} - sound",
                                                SettingsGlobal.ContentDirectory, video.VideoFile), false);
                            Logger.Error(e, "Unexpected error while loading video. File exists : {0}", videoXnaFound);

                            if (videoXnaFound)
                            {
                                Thread.Sleep(500);
                                Logger.Error("Retrying to load video after a while");
                                videoXna = ContentManager.Load<Microsoft.Xna.Framework.Media.Video>(string.Format("{0}/media/video/{1} - sound",
                                        SettingsGlobal.ContentDirectory, video.VideoFile));
                                Logger.Info("Video file is {0}", videoXna.FileName);
                            }
                            else
                            {
                                Logger.Error("Video not existing, could be on purpose, fallback to default video");
                                videoXna = ContentManager.Load<Microsoft.Xna.Framework.Media.Video>(string.Format("{0}/media/video/{1} - sound",
                                    SettingsGlobal.ContentDirectory, "cutscene_01"));
                                Logger.Info("Video file is {0}", videoXna.FileName);
                            }
                        }
                        
                        _video = video;
                        _video.VideoXna = videoXna;

                        // The media player reads the packaged file straight from the APK assets
                        // through an offset and length, using the file name the content loader
                        // resolved; it keeps its own copy of the descriptor, so ours is closed.
                        AssetFileDescriptor fileDescriptor = AndroidGameActivity.INSTANCE.Assets.OpenFd(_video.VideoXna.FileName);
                        // The offset and length select the packaged file's bytes inside the asset
                        // archive.
                        _mediaPlayer.SetDataSource(fileDescriptor.FileDescriptor, fileDescriptor.StartOffset, fileDescriptor.Length);
                        fileDescriptor.Close();
                    }

                    Logger.Debug("> Preparing playback");
                    // Game sound is stopped so that only the video's own audio plays.
                    SoundMusicComponent.Instance.StopAll(false);

                    Logger.Debug("Creating video view");
                    // The view is given this player so that its SurfaceDestroyed can pause
                    // playback. Registering the view as its own holder callback routes the surface
                    // events to it. It is added on top of the activity's content.
                    _videoView = new VideoView(Application.Context, this);
                    _holder = _videoView.Holder;
                    _holder.AddCallback(_videoView);
                    AndroidGameActivity.INSTANCE.AddContentView(_videoView, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

                    Logger.Debug("Preparing media player");
                    // Prepare runs synchronously, so the video size logged next is already known.
                    _mediaPlayer.Prepare();

                    Logger.Info("Media player prepared with size {0}x{1}", _mediaPlayer.VideoWidth, _mediaPlayer.VideoHeight);
                    
                    string fontAssetName = null;
                    global::Android.Graphics.Typeface typeface = null;
                    // The subtitle font is the Korean font, the CJK font or "Fairfax", loaded from
                    // Resources/Fonts/<name>.ttf in the assets. If it fails to load, typeface
                    // stays null and the views keep their default font.
                    if (BitmapFontsManager.Instance.IsKorean())
                    {
                        fontAssetName = BitmapFontsManager.KOREAN_FONT.ToLowerInvariant();
                    }
                    else if (BitmapFontsManager.Instance.IsCJK())
                    {
                        fontAssetName = BitmapFontsManager.CJK_FONT;
                    }
                    else
                    {
                        fontAssetName = "Fairfax";
                    }
                    
                    if (!string.IsNullOrWhiteSpace(fontAssetName))
                    {
                        try
                        {
                            Logger.Debug("Setting typeface {0} for subtitles", fontAssetName);
                            typeface = global::Android.Graphics.Typeface.CreateFromAsset(AndroidGameActivity.INSTANCE.Assets, $"Resources/Fonts/{fontAssetName}.ttf");
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "Error while getting typeface {0}", fontAssetName);
                        }
                    }
                    
                    Logger.Debug("> Preparing subtitles");
                    try
                    {
                        // Subtitle views exist only when the table entry names a subtitle file. A
                        // full-screen container holds a bottom-aligned column, which holds a
                        // translucent black strip (alpha 100 of 255) with three one-line text
                        // views for top, middle and bottom, all hidden at first.
                        if (video.Subtitles != null)
                        {
                            _subtitlePlayer = new SubtitlePlayer(false);
                            _subtitlePlayer.PrepareSubtitles(this, string.Format("{0}/media/video/{1}",
                                SettingsGlobal.ContentDirectory, video.Subtitles));

                            _subtitleContainer = new FrameLayout(Application.Context);
                            _subtitleContainer.SetForegroundGravity(GravityFlags.Bottom | GravityFlags.CenterHorizontal);
                            AndroidGameActivity.INSTANCE.AddContentView(_subtitleContainer,
                                new ViewGroup.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.MatchParent
                                ));
                            
                            LinearLayout outerLayout = new LinearLayout(Application.Context);
                            outerLayout.Orientation = Orientation.Vertical;
                            outerLayout.SetHorizontalGravity(GravityFlags.Center);
                            outerLayout.SetVerticalGravity(GravityFlags.Bottom);
                            _subtitleContainer.AddView(outerLayout,
                                new LinearLayout.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.MatchParent
                                ));
                            
                            LinearLayout linearLayout = new LinearLayout(Application.Context);
                            linearLayout.Orientation = Orientation.Vertical;
                            linearLayout.SetHorizontalGravity(GravityFlags.Center);
                            linearLayout.SetVerticalGravity(GravityFlags.Bottom);
                            linearLayout.SetBackgroundColor(new Color(0, 0, 0, 100));
                            outerLayout.AddView(linearLayout,
                                new LinearLayout.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.WrapContent
                                ));

                            _subtitleViewTop = new TextView(Application.Context);
                            _subtitleViewMiddle = new TextView(Application.Context);
                            _subtitleViewBottom = new TextView(Application.Context);

                            foreach (var subtitleView in new[]
                            {
                                _subtitleViewTop, _subtitleViewMiddle, _subtitleViewBottom
                            })
                            {
                                subtitleView.Text = "";
                                subtitleView.Visibility = ViewStates.Gone;
                                if (typeface != null)
                                {
                                    subtitleView.SetTypeface(typeface, TypefaceStyle.Normal);
                                }
                                subtitleView.SetTextColor(Color.LightGray);
                                // TextView sizes set this way are in scaled pixels: 24 on phones,
                                // 28 otherwise.
                                subtitleView.TextSize = OSUtil.IsPhone() ? 24 : 28;
                                // Each view shows a single line, so ShowSubtitle does its own
                                // splitting across the three views.
                                subtitleView.SetMaxLines(1);
                                subtitleView.SetIncludeFontPadding(false);
                                subtitleView.SetForegroundGravity(GravityFlags.Center);
                                RelativeLayout.LayoutParams relativeLayoutParams = new RelativeLayout.LayoutParams(
                                    ViewGroup.LayoutParams.WrapContent,
                                    ViewGroup.LayoutParams.WrapContent
                                );
                                relativeLayoutParams.AddRule(LayoutRules.CenterHorizontal);
                                subtitleView.LayoutParameters = relativeLayoutParams;
                                linearLayout.AddView(subtitleView);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while preparing subtitles");
                    }
                    
                    Logger.Debug("> Preparing scrolls");
                    try
                    {
                        // The scroll overlay reads the same subtitle file as the subtitles,
                        // through its own AndroidScrollPlayer.
                        if (video.Subtitles != null)
                        {
                            _scrollPlayer = new AndroidScrollPlayer();

                            // This container intercepts every touch, and it is padded by 64 pixels
                            // on the left and right.
                            _scrollContainer = new CustomFrameLayout(Application.Context);
                            _scrollContainer.SetPadding(64, 0, 64, 0);
                            AndroidGameActivity.INSTANCE.AddContentView(_scrollContainer,
                                new ViewGroup.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.MatchParent
                                ));
                            
                            CustomScrollView scrollView = new CustomScrollView(Application.Context);
                            scrollView.HorizontalScrollBarEnabled = false;
                            scrollView.VerticalScrollBarEnabled = false;
                            _scrollContainer.AddView(scrollView, 
                                new ViewGroup.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.MatchParent
                                ));
                            
                            LinearLayout linearLayout = new LinearLayout(Application.Context);
                            linearLayout.Orientation = Orientation.Vertical;
                            linearLayout.SetGravity(GravityFlags.Center);
                            scrollView.AddView(linearLayout, 
                                new ViewGroup.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.MatchParent
                                ));
                            
                            _scrollPlayer.PrepareScrolls(scrollView, linearLayout, typeface, string.Format("{0}/media/video/{1}",
                                SettingsGlobal.ContentDirectory, video.Subtitles));
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error while preparing scrolls");
                    }

                    Logger.Debug(" > Requesting video player start");

                    // Playback does not start here; Update starts it once the surface is ready.
                    _videoState = VideoState.REQUEST_START;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());

                    Logger.Debug("PLAY !");
                    IsPlaying = true;
                    
                    CutsceneComponent.Instance.Enabled = true;
                    CutsceneComponent.Instance.Visible = true;
                    
                    UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
                    UiComponent.Instance.ForceHideCurrentComponent();
                    UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);

                    // Returns true once setup is done, even though the video has not started yet.
                    return true;
                }
                else
                {
                    // Falls through to the delayed EndCutscene below and returns false.
                    Logger.Error("Video {0} not found", id);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while trying to play video {0}", id);
                _videoState = VideoState.END;
            }
            
            // Teardown is delayed by 100 ms through the timer component rather than run inside
            // this call.
            TimerComponent.Instance.AddTimedCallback(100, () =>
            {
                EndCutscene();
            });
            return false;
        }

        public override bool Abort()
        {
            // Clearing the callback keeps EndCutscene from invoking it. The stop flag takes effect
            // only when Update next sees PLAYING or PAUSED.
            _videoCallback = null;
            _requestStop = true; 
            return true;
        }

        private void EndCutscene()
        {
            Logger.Debug(" > End of cutscene : {0}", _videoState.ToString());

            // Input goes first so that no key or touch sets a new request during teardown.
            Inputable = false;
            KeyboardManager.Instance.RemoveListener(this);
            GamepadManager.Instance.RemoveListener(this);
            TouchManager.Instance.RemoveListener(this);

            if (_subtitlePlayer != null)
            {
                _subtitlePlayer.StopSubtitles();
            }
            
            // Each overlay and the video view is removed only if it is still attached, so running
            // this again does not fail on detached views.
            if (_subtitleContainer != null && _subtitleContainer.Parent != null)
            {
                ((ViewGroup)_subtitleContainer.Parent).RemoveView(_subtitleContainer);
            }
            
            if (_scrollContainer != null && _scrollContainer.Parent != null)
            {
                ((ViewGroup)_scrollContainer.Parent).RemoveView(_scrollContainer);
            }
            
            if (_videoView != null && _videoView.Parent != null)
            {
                ((ViewGroup)_videoView.Parent).RemoveView(_videoView);
            }
            
            if (_mediaPlayer != null)
            {
                // Reset, Release and Dispose free the native player. Nulling the field makes a
                // second call skip this block.
                _mediaPlayer.Reset();
                _mediaPlayer.Release();
                _mediaPlayer.Dispose();
                _mediaPlayer = null;
            }

            try
            {
                Logger.Debug("Unloading video content");
                ContentManager.UnloadAsset(string.Format("{0}/media/video/{1} - sound", SettingsGlobal.ContentDirectory,
                    _video.VideoFile));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while unloading video asset");
            }
            
            CutsceneComponent.Instance.Enabled = false;
            CutsceneComponent.Instance.Visible = false;

            // Memory is collected after the video asset is unloaded.
            MemUtil.Collect(false);
            
            IsPlaying = false;
            TimerComponent.Instance.OnlyImportant = false;
            UiComponent.Instance.UnfreezeGame();

            // The callback runs after the game is unfrozen. The time factor is turned back on only
            // after the callback has run.
            if (_videoCallback != null)
            {
                _videoCallback();
            }
            
            MonogameComponent.GAME.TimeFactorAllowed = true;
        }

        public void AttachMediaPlayerToView()
        {
            // Clearing the flag makes the PAUSED branch reattach only once for each new surface.
            // Keep-screen-on stops the device from sleeping during the video.
            _videoView.SurfaceJustCreated = false;
            _mediaPlayer.SetDisplay(_videoView.Holder);
            _videoView.Holder.SetKeepScreenOn(true);
        }

        /// <summary>
        /// Called when the surface is destroyed: playback pauses and waits in PAUSED for a new
        /// surface. At the cutscene's end (END), whose cleanup removes the view, the player is
        /// left as it is.
        /// </summary>
        public void DetachedMediaPlayerFromView()
        {
            if (_videoState == VideoState.END)
            {
                return;
            }

            _mediaPlayer.Pause();

            _videoState = VideoState.PAUSED;
        }

        public SubtitleDialog GetSubtitle()
        {
            return null;
        }

        public void ShowSubtitle(SubtitleDialog dialog)
        {
        }

        public void HideSubtitle(SubtitleDialog dialog)
        {
        }

        /// <summary>
        /// Splits the text at line breaks. Any line measured at exactly two widths of the strip is
        /// split at a word boundary; lines measured at three or more are left whole for the
        /// one-line view. Then 1, 2 or 3 lines are filled from the bottom view upward. With more
        /// than 3 lines, every view stays hidden.
        /// </summary>
        public void ShowSubtitle(string text)
        {
            try
            {
                // The available width is the strip's width, which is the parent of every subtitle
                // view.
                int textWidth = ((ViewGroup)_subtitleViewBottom.Parent).Width;

                List<string> lines = new List<string>(3);
                StringReader reader = new StringReader(text);
                while (true)
                {
                    string line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    
                    lines.Add(line);
                }

                for (int i = 0; i < lines.Count; i++)
                {
                    string line = lines[i];
                    if (GetNumberOfLine(line, textWidth) == 2)
                    {
                        string[] words = line.Split(new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                        // The first line starts with half the words plus one: 5 words give 3 and
                        // 2. Words then move to the first line while it is narrower than the
                        // second, stopping before the first line would need a second row.
                        int numberOfWords = words.Length / 2 + 1;
                        string firstLine = string.Join(' ', words, 0, numberOfWords);
                        string secondLine = string.Join(' ', words, numberOfWords, words.Length - numberOfWords);

                        while (GetTextWidth(firstLine) < GetTextWidth(secondLine))
                        {
                            numberOfWords++;
                            string nextLine = string.Join(' ', words, 0, numberOfWords);
                            if (GetNumberOfLine(nextLine, textWidth) > 1)
                            {
                                numberOfWords--;
                                break;
                            }

                            firstLine = string.Join(' ', words, 0, numberOfWords);
                            secondLine = string.Join(' ', words, numberOfWords, words.Length - numberOfWords);
                        }
                        
                        lines[i] = firstLine;
                        // The second half is inserted after the current line, so the loop measures
                        // it on its next pass.
                        lines.Insert(i+1, secondLine);
                    }
                }

                // All three views are cleared first, so the views left unused stay hidden.
                HideSubtitle();

                if (lines.Count == 1)
                {
                    _subtitleViewBottom.Text = lines[0];
                    _subtitleViewBottom.Visibility = ViewStates.Visible;
                }
                else if (lines.Count == 2)
                {
                    _subtitleViewMiddle.Text = lines[0];
                    _subtitleViewMiddle.Visibility = ViewStates.Visible;

                    _subtitleViewBottom.Text = lines[1];
                    _subtitleViewBottom.Visibility = ViewStates.Visible;
                }
                else if (lines.Count == 3)
                {
                    _subtitleViewTop.Text = lines[0];
                    _subtitleViewTop.Visibility = ViewStates.Visible;

                    _subtitleViewMiddle.Text = lines[1];
                    _subtitleViewMiddle.Visibility = ViewStates.Visible;

                    _subtitleViewBottom.Text = lines[2];
                    _subtitleViewBottom.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while displaying subtitle : {0}", text);
            }
        }

        /// <summary>
        /// Measures the line's bounding box in pixels with a fresh Paint that copies the bottom
        /// view's typeface and text size; all three views share these settings.
        /// </summary>
        private int GetTextWidth(string line)
        {
            Paint paint = new Paint();
            Rect result = new Rect();
            paint.SetTypeface(_subtitleViewBottom.Typeface);  
            paint.TextSize = _subtitleViewBottom.TextSize;  
            paint.GetTextBounds(line, 0, line.Length, result);
            return result.Width();
        }
        
        private int GetNumberOfLine(string line, int textWidth)
        {
            // Rounds up the ratio of text width to strip width; 1500 px in a 1000 px strip gives
            // 2.
            return (int)Math.Ceiling(GetTextWidth(line) / (float)textWidth);
        }

        public void HideSubtitle()
        {
            // Exceptions here, as when no subtitle views were created, are only logged.
            try
            {
                _subtitleViewTop.Text = "";
                _subtitleViewMiddle.Text = "";
                _subtitleViewBottom.Text = "";
                _subtitleViewTop.Visibility = ViewStates.Gone;
                _subtitleViewMiddle.Visibility = ViewStates.Gone;
                _subtitleViewBottom.Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while hiding subtitle");
            }
        }

        public void ShowScroller(Scroller scroller)
        {
        }

        public void HideScroller(Scroller scroller)
        {
        }

        public bool Inputable { get; set; }

        public void KeyPressed(KeyEvent e)
        {
        }

        public void KeyLongPressed(KeyEvent e)
        {
        }

        public void KeyReleased(KeyEvent e)
        {
            // The menu key or Back requests a stop, but not during the first 2000 ms of playback.
            if (InputComponent.KEY_MENU.IsTriggeredFor(e) || e.Key == Keys.Back)
            {
                if (_videoPlayerTotalElapsedMilliseconds < 2000)
                {
                    Logger.Debug("Requesting stop canceled - too little time has passed");
                    return;
                }

                Logger.Debug("Requesting stop");
                _requestStop = true;

            }
        }

        public void ButtonPressed(GamepadEvent gamepadEvent)
        {
        }

        public void ButtonLongPressed(GamepadEvent gamepadEvent)
        {
            // A long press of the UI back button stops the video and cancels any pending pause or
            // resume.
            if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
            {
                if (_videoPlayerTotalElapsedMilliseconds < 2000)
                {
                    Logger.Debug("Requesting stop canceled - too little time has passed");
                    return;
                }
                
                Logger.Debug("Requesting stop");
                _requestStop = true;
                _requestPause = false;
            }
        }
        
        public void ButtonReleased(GamepadEvent gamepadEvent)
        {
            // The select button toggles pause, because Update reads the flag as pause in PLAYING
            // and as resume in PAUSED.
            if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
            {
                if (_videoPlayerTotalElapsedMilliseconds < 2000)
                {
                    Logger.Debug("Requesting pause canceled - too little time has passed");
                    return;
                }
                
                Logger.Debug("Requesting pause");
                _requestStop = false;
                _requestPause = true;
            }
        }

        public void MousePressed(MouseEvent e)
        {
        }

        public void MouseLongPressed(MouseEvent e)
        {
        }

        public void MouseReleased(MouseEvent e)
        {
        }

        public void MouseClicked(MouseEvent e)
        {
        }

        public void MouseDoubleClicked(MouseEvent e)
        {
        }

        public void MouseScrolled(MouseEvent e)
        {
        }

        public void MouseMoved(MouseEvent e)
        {
        }

        public void MouseEntered(MouseEvent e)
        {
        }

        public void MouseExited(MouseEvent e)
        {
        }

        public void TouchTapped(TouchEvent e)
        {
            // A tap toggles pause like the select button but skips the 2000 ms guard.
            _requestPause = true;
            _requestStop = false;
        }

        public void TouchDoubleTapped(TouchEvent e)
        {
        }

        public void TouchScrolled(TouchEvent e)
        {
        }

        public void TouchHold(TouchEvent e)
        {
            // Holding a touch stops the video at any time and cancels a pending toggle.
            _requestStop = true;
            _requestPause = false;
        }

        public void TouchPressed(TouchEvent e)
        {
        }

        public void TouchReleased(TouchEvent e)
        {
        }
    }
    
    /// <summary>
    /// A SurfaceView that reports its surface's lifecycle to the player through two flags that
    /// Update polls, and that pauses the player directly when the surface is destroyed.
    /// </summary>
    public class VideoView: SurfaceView, ISurfaceHolderCallback
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideoView));

        private readonly VideoCutscenePlayerAndroid _player;

        /// <summary>
        /// True from surface creation until its destruction; REQUEST_START waits for it.
        /// </summary>
        public bool SurfaceReady;
        /// <summary>
        /// Set on every surface creation and cleared by AttachMediaPlayerToView, so a surface
        /// recreated while paused is noticed once.
        /// </summary>
        public bool SurfaceJustCreated;

        public VideoView(Android.Content.Context context, VideoCutscenePlayerAndroid player) : base(context)
        {
            _player = player;
        }

        protected override void OnAttachedToWindow()
        {
            Logger.Debug("View attached to window");
            base.OnAttachedToWindow();
        }

        protected override void OnDetachedFromWindow()
        {
            Logger.Debug("View detached to window");
            base.OnDetachedFromWindow();
        }

        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height)
        {
            Logger.Debug("View surface changed : {0}", holder);
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            Logger.Debug("View surface created : {0}", holder);
            SurfaceReady = true;
            SurfaceJustCreated = true;
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            Logger.Debug("View surface destroyed : {0}", holder);
            
            SurfaceReady = false;
            _player.DetachedMediaPlayerFromView();
        }
    }
    
    /// <summary>
    /// Reports every touch as consumed when an instance is used as a touch listener.
    /// </summary>
    public class CustomScrollView : ScrollView, View.IOnTouchListener
    {
        public CustomScrollView(Android.Content.Context context) : base(context)
        {
        }
        
        public bool OnTouch(View? v, MotionEvent? e)
        {
            return true;
        }
    }

    public class CustomFrameLayout : FrameLayout
    {
        public CustomFrameLayout(Android.Content.Context context) : base(context)
        {
        }

        /// <summary>
        /// Returning true takes every touch event away from the children, such as the scroll view,
        /// so they cannot be scrolled by hand.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent? ev)
        {
            return true;
        }
    }
    
    /// <summary>
    /// Logs the media player's callbacks and takes no other action.
    /// </summary>
    public class MediaListener : Java.Lang.Object, MediaPlayer.IOnInfoListener, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnVideoSizeChangedListener, MediaPlayer.IOnCompletionListener,
        MediaPlayer.IOnErrorListener
    {
        protected readonly Logger Logger;

        public MediaListener(Logger logger)
        {
            Logger = logger;
        }

        public bool OnInfo(MediaPlayer mp, [GeneratedEnum] MediaInfo what, int extra)
        {
            Logger.Info("MediaListener > Media info : {0} - {1}", what, extra); 
            // False reports the info event as not handled.
            return false;
        }

        public void OnPrepared(MediaPlayer mp)
        {
            Logger.Info("MediaListener > Media prepared");
        }
        
        public void OnVideoSizeChanged(MediaPlayer mp, int width, int height)
        {
            Logger.Info("MediaListener > Media size changed : {0}x{1}", width, height);
        }
        
        public void OnCompletion(MediaPlayer mp)
        {
            Logger.Info("MediaListener > Media completed");
        }
        
        public bool OnError(MediaPlayer mp, [GeneratedEnum] MediaError what, int extra)
        {
            Logger.Error("MediaListener > Media Error : {0} - {1}", what, extra);
            // Returning false means the player calls the completion listener after an error.
            return false;
        }
    }
}
