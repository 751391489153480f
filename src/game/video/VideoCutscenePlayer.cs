/*
 * Plays a named video cutscene full screen with its separate audio track, subtitles and scrolling
 * text, and hands control back through a callback when it ends. PlayCutscene looks up the entry
 * loaded by VideoParser, loads the video, prepares subtitle and scroll players from the entry's
 * subtitles file, starts the player, freezes the game UI and sets REQUEST_START. Update then
 * drives a state machine. It waits for the player to report Playing before starting audio,
 * subtitles, scrolls and input listeners. While playing, it feeds playback-position time to those
 * players and acts on stop or pause flags raised by input handlers. Once playback stops, it runs
 * EndCutscene. Draw puts the current frame on a quad sized by UpdateVideoQuad.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using game.common;
using game.logger;
using game.ui;
using game.util;
using game.sound;
using game.manager;
using game.timer;
using game.input;

using XnaVideo = Microsoft.Xna.Framework.Media.Video;
using XnaVideoPlayer = Microsoft.Xna.Framework.Media.VideoPlayer;

namespace game.video
{
    public class VideoCutscenePlayer : CutscenePlayer, game.ui.ISubtitleDisplayer, game.ui.IScrollerDisplayer, game.input.IAllInputListener, game.input.IKeyListener, game.input.IGamepadListener, game.input.IMouseListener, game.input.ITouchListener
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(VideoCutscenePlayer));

        private Matrix _worldMatrix = Matrix.Identity;
        private Matrix _projectionMatrix = Matrix.Identity;
        private Matrix _viewMatrix = Matrix.Identity;

        /// <summary>
        /// Video descriptors keyed by lowercased name, as filled by VideoParser in Initialize.
        /// </summary>
        private Dictionary<String, Video> _videos = new Dictionary<string, Video>();

        private game.effect.BaseEffect _effect;
        private game.batch.Batches _videoBatches;
        private game.sprite.Quad _videoQuad;

        private XnaVideoPlayer _videoPlayer;
        private SubtitlePlayer _subtitlePlayer;
        private ScrollerPlayer _scrollerPlayer;
        private Video _video;
        private Action _videoCallback;
        /// <summary>
        /// Starts the play state machine: REQUEST_START, PLAYING, optionally PAUSED, then FINISHED
        /// and END.
        /// </summary>
        private MediaState _previousMediaState = MediaState.Stopped;
        private VideoState _videoState;
        /// <summary>
        /// Request flags are set from input callbacks and consumed only inside Update, so the
        /// player is stopped or paused on the game loop rather than inside the input handler.
        /// </summary>
        private bool _requestPause;
        private bool _requestStop;

        /// <summary>
        /// Last playback position read from the player, in milliseconds. It is also used by the
        /// input handlers to ignore stop requests during the first 2000 ms.
        /// </summary>
        private double _videoPlayerTotalElapsedMilliseconds;
        /// <summary>
        /// Running total of the whole milliseconds already passed to the subtitle and scroll
        /// players, kept so truncation losses can be caught up.
        /// </summary>
        private int _videoPlayerTotalElapsedMillisecondsForSubtitles;

        /// <summary>
        /// Static because the batch texture lambda reads it at draw time. Both fields start out as
        /// the loading atlas image.
        /// </summary>
        public static Texture2D VideoTexture;
        public static Texture2D VideoTextureDefault;

        public bool Inputable { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            try
            {
                new VideoParser().Parse(_videos);
                _effect = game.effect.EffectManager.Instance.GetStandardEffect();
                _videoBatches = new game.batch.Batches("VideoCutscenePlayer", 1, 512, false, false, false);
                // The batch asks for its texture through this lambda, so each Draw uses whatever
                // VideoTexture holds at that moment.
                _videoBatches.GetTextureFunc = (quad) => VideoTexture;

                VideoTextureDefault = Game.Content.Load<Texture2D>(String.Format("{0}/atlas/loading1", SettingsGlobal.ContentDirectory));
                VideoTexture = Game.Content.Load<Texture2D>(String.Format("{0}/atlas/loading1", SettingsGlobal.ContentDirectory));
            }
            catch(Exception e)
            {
                Logger.Error(e, "Error while initializing Video player");
                // If any setup step throws, this component swaps itself out for a slideshow player
                // and initializes that one instead.
                CutsceneComponent.Instance.CutscenePlayer = new SlideshowCutscenePlayer();
                CutsceneComponent.Instance.CutscenePlayer.Initialize();
            }
        }

        public bool CheckLib()
        {
            return true;
        }

        public override void Resize(Rectangle windowRectangle)
        {
            // Orthographic projection with its origin at the bottom-left corner of the window,
            // looking down the negative Z axis with Y up.
            _projectionMatrix = Matrix.CreateOrthographicOffCenter(0f, windowRectangle.Width, 0f, windowRectangle.Height, 0f, 100000f);
            _viewMatrix = Matrix.CreateLookAt(Vector3.UnitZ, -Vector3.UnitZ, Vector3.UnitY);

            // The quad and its texture coordinates are created only on the first resize. Later
            // resizes only reposition it through UpdateVideoQuad, which relies on this quad
            // already existing.
            if (_videoQuad == null) {
                _videoQuad = new game.sprite.Quad(0, 0, -10, windowRectangle.Width, windowRectangle.Height, null, Color.White);
                _videoQuad.ComputeVerticesPosition();
                _videoQuad.Vertex1TextureCoordinates = new Vector2(0, 1);
                _videoQuad.Vertex2TextureCoordinates = new Vector2(1, 1);
                _videoQuad.Vertex3TextureCoordinates = new Vector2(0, 0);
                _videoQuad.Vertex4TextureCoordinates = new Vector2(1, 0);
            }
            UpdateVideoQuad();
        }

        /// <summary>
        /// Fits the video inside the window frame while keeping its aspect ratio, then centers it.
        /// For a 1920x1200 frame and a 1920x1080 video, ratioW is 1.0 and ratioH is about 1.11. The
        /// smaller ratio, 1.0, gives a 1920x1080 quad at X 0, Y 60.
        /// </summary>
        private void UpdateVideoQuad()
        {
            if (_video != null && _video.VideoXna != null)
            {
                // Uses the DisplayManager window frame, not the rectangle passed to Resize.
                int screenContainerWidth = DisplayManager.Instance.WindowFrame.Width;
                int screenContainerHeight = DisplayManager.Instance.WindowFrame.Height;

                float ratioW = screenContainerWidth / ((float)_video.VideoXna.Width);
                float ratioH = screenContainerHeight / ((float)_video.VideoXna.Height);
                
                float ratio = ratioW <= ratioH ? ratioW : ratioH;

                int videoWidth = (int)(_video.VideoXna.Width * ratio);
                int videoHeight = (int)(_video.VideoXna.Height * ratio);

                _videoQuad.X = (screenContainerWidth - videoWidth) / 2;
                _videoQuad.Y = (screenContainerHeight - videoHeight) / 2;
                _videoQuad.Width = videoWidth;
                _videoQuad.Height = videoHeight;
                _videoQuad.ExtraSize = 0;

                _videoQuad.ComputeVerticesPosition();
            }
        }

        public override void Reset()
        {
            Logger.Warn("Not Implemented");
        }
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Playback was requested but may not have begun yet. Everything tied to the video
            // clock starts only once the player reports Playing, and the elapsed counters are
            // zeroed at that moment.
            if (_videoState == VideoState.REQUEST_START) {
                if (_videoPlayer.State == MediaState.Playing) {
                    Logger.Debug("> Changing state to Playing");

                    if (SoundMusicComponent.Instance.PlayMusic) {
                        Logger.Debug("> Start Playing cutscene audio : {0}", _video.AudioFile);

                        MusicPlay musicPlay = new MusicPlay();
                        musicPlay.Music = new Music(_video.VideoFile, null, _video.AudioFile, CutsceneComponent.FOLDER_VIDEO);
                        musicPlay.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
                        musicPlay.Loop = false;
                        musicPlay.Volume = 1f;
                        musicPlay.Paused = false;

                        // Any other sound is stopped before the cutscene's separate audio file
                        // plays once, at full volume, on the first music channel. Its completion
                        // callback stops that channel.
                        SoundMusicComponent.Instance.StopAll(false);
                        SoundMusicComponent.Instance.Play(musicPlay, 0, () => {
                            SoundMusicComponent.Instance.StopMusic(musicPlay.Channel, 0);
                        });
                    }

                    _subtitlePlayer.PlaySubtitles();
                    _scrollerPlayer.PlayScrolls();

                    // Only keyboard and gamepad listeners are registered here, and they are
                    // removed again when playback stops.
                    KeyboardManager.Instance.AddListener(this);
                    GamepadManager.Instance.AddListener(this);

                    Inputable = true;
	                
                    _videoState = VideoState.PLAYING;
                    _videoPlayerTotalElapsedMilliseconds = 0;
                    _videoPlayerTotalElapsedMillisecondsForSubtitles = 0;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                }
            } else
            if (_videoState == VideoState.PLAYING) {
                MonogameComponent.GAME.TimeFactorAllowed = false;

                UpdateVideoQuad();

                // A stop request does not end the cutscene in the same frame. Stop() is called
                // below, and a later Update sees the Stopped state and moves to FINISHED.
                if (_videoPlayer.State == MediaState.Stopped) {
                    Logger.Debug("Changed state to STOPPED");

                    Inputable = false;

                    KeyboardManager.Instance.RemoveListener(this);
                    GamepadManager.Instance.RemoveListener(this);

                    _videoState = VideoState.FINISHED;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());
                } else {
                    // Elapsed time comes from the player's position delta rather than frame time.
                    // When the position is still zero, the game timer's elapsed value is used
                    // instead.
                    double elapsed = _videoPlayer.PlayPosition.TotalMilliseconds - _videoPlayerTotalElapsedMilliseconds;
                    _videoPlayerTotalElapsedMilliseconds = _videoPlayer.PlayPosition.TotalMilliseconds;
                    if (elapsed == 0 && _videoPlayer.PlayPosition.TotalMilliseconds == 0) {
                        Logger.Warn("Approximating playback time !");
                        elapsed = GameTimer.ElapsedMilliseconds;
                    }

                    // The int cast drops fractions, so the drift check adds back what was lost
                    // once it exceeds 1 ms. With 16.7 ms per frame, the position reaches 50.1
                    // after three frames while the passed total is 48. The drift of 2 makes that
                    // frame pass 18, bringing the total to 50.
                    int elapsedMilliseconds = (int)elapsed;
                    _videoPlayerTotalElapsedMillisecondsForSubtitles += elapsedMilliseconds;
                    int drift = (int)(_videoPlayerTotalElapsedMilliseconds - _videoPlayerTotalElapsedMillisecondsForSubtitles);
                    if (drift > 1) {
                        elapsedMilliseconds += drift;
                        _videoPlayerTotalElapsedMillisecondsForSubtitles += drift;
                    }

                    if (_subtitlePlayer != null) {
                        _subtitlePlayer.Update(elapsedMilliseconds);
                    }
                    if (_scrollerPlayer != null) {
                        _scrollerPlayer.Update(elapsedMilliseconds);
                    }
                }

                // Checked after the stop detection so a request made this frame acts on a
                // still-playing player. Stop takes priority over pause.
                if (_videoState == VideoState.PLAYING) {
                    if (_requestStop) {
                        _requestStop = false;
                        Logger.Debug(" > Video Stop requested");
                        _videoPlayer.Stop();
                    }
                    else if (_requestPause) {
                        _requestPause = false;
                        Logger.Debug(" > Video Pause requested");
                        _videoPlayer.Pause();
                        // Pausing also limits the timer component to important callbacks, and
                        // resuming clears that limit.
                        TimerComponent.Instance.OnlyImportant = true;
                        _videoState = VideoState.PAUSED;
                    }
                }
            } else
            if (_videoState == VideoState.PAUSED) {
                // In the paused state a stop request again wins over a pending pause toggle, which
                // resumes the player.
                if (_requestStop) {
                    _requestStop = false;
                    Logger.Debug(" > Video Stop requested");

                    _videoPlayer.Stop();
                }
                else if (_requestPause) {
                    _requestPause = false;
                    Logger.Debug(" > Video Resume requested");

                    _videoPlayer.Resume();
                    TimerComponent.Instance.OnlyImportant = false;
                }
            } else
            if (_videoState == VideoState.FINISHED) {
                // FINISHED lasts one Update. Moving to END before EndCutscene keeps the end steps
                // from running twice.
                _videoState = VideoState.END;
                Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());

                EndCutscene();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn during REQUEST_START, FINISHED or END.
            if (_videoState == VideoState.PLAYING || _videoState == VideoState.PAUSED) {
                _effect.WorldMatrix = _worldMatrix;
                _effect.ProjectionMatrix = _projectionMatrix;
                _effect.ViewMatrix = _viewMatrix;
                _effect.CameraPosition = Vector2.Zero;
                _effect.ViewportWidth = _videoQuad.Width;
                _effect.ViewportHeight = _videoQuad.Height;

                GraphicsDevice.DepthStencilState = DepthStencilState.None;
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                GraphicsDevice.SamplerStates[0] = SamplerState.AnisotropicClamp;

                // If fetching the frame throws, VideoTexture keeps its previous value: the last
                // frame or the loading image.
                try {
                    VideoTexture = _videoPlayer.GetTexture();
                } catch (Exception e) {
                    Logger.Warn(e, "Error while getting video texture");
                }

                // With a texture, the batch is rebuilt with just the video quad. Without one, the
                // screen is cleared to gray before the batch draws.
                if (VideoTexture != null) {
                    _videoBatches.Clear();
                    _videoBatches.AddQuad(_videoQuad, false);
                } else {
                    GraphicsDevice.Clear(Color.Gray);
                }
                _videoBatches.Draw(GraphicsDevice, _effect);

                base.Draw(gameTime);
            }
        }

        /// <summary>
        /// Returns true only when the video was found and playback was requested. On every failure
        /// it schedules EndCutscene after 100 ms, so the stored callback still runs.
        /// </summary>
        public override bool PlayCutscene(String id, Action callback)
        {
            Logger.Info("Request playing video {0}", id.ToLowerInvariant());
            
            try {
                // Marking the video as watched happens first, and its failure is only logged so
                // playback still proceeds.
                CutsceneComponent.Instance.SetVideoWatched(id);
            } catch (Exception e) {
                Logger.Error(e, "Error while saving watched video");
            }

            // Blocks the calling thread for 100 ms before loading starts.
            System.Threading.Thread.Sleep(100);
            
            //Start new video
            _videoCallback = callback;

            try {
                Video video;
                // Lookup uses the lowercased id to match the lowercased keys written by
                // VideoParser.
                if (_videos.TryGetValue(id.ToLowerInvariant(), out video)) {
                    XnaVideo xnaVideo = ContentManager.Load<XnaVideo>(
                            String.Format("{0}/media/video/{1}", SettingsGlobal.ContentDirectory, video.VideoFile));
                            
                    Logger.Info("Video file is {0}", xnaVideo.FileName);

                    Logger.Debug("> Preparing subtitles");
                    // Subtitles and scrolls both read the entry's subtitles file, each in its own
                    // try so that a failure leaves video playback unaffected. Both players are
                    // recreated even when the entry has no subtitles.
                    try {
                        _subtitlePlayer = new SubtitlePlayer(true);
                        if (video.Subtitles != null) {
                            _subtitlePlayer.PrepareSubtitles(this,
                                String.Format("{0}/media/video/{1}", SettingsGlobal.ContentDirectory, video.Subtitles));
                        }
                    } catch (Exception e) {
                        Logger.Error(e, "Error while preparing subtitles");
                    }

                    Logger.Debug("> Preparing scrolls");
                    try {
                        _scrollerPlayer = new ScrollerPlayer();
                        if (video.Subtitles != null) {
                            _scrollerPlayer.PrepareScrolls(this,
                                String.Format("{0}/media/video/{1}", SettingsGlobal.ContentDirectory, video.Subtitles));
                        }
                    } catch (Exception e) {
                        Logger.Error(e, "Error while preparing scrolls");
                    }

                    Logger.Debug("> Preparing playback");
                    SoundMusicComponent.Instance.StopAll(false);

                    _video = video;
                    _video.VideoXna = xnaVideo;

                    // The XNA player is created once and reused for later cutscenes.
                    if (_videoPlayer == null) {
                        _videoPlayer = new XnaVideoPlayer();
                        Logger.Debug("> Instanced new video player");
                    } else {
                        Logger.Debug("> Reusing already instanced video player");
                    }
                    
                    UpdateVideoQuad();
                    
                    Logger.Debug(" > Requesting video player start");
                    _videoState = VideoState.REQUEST_START;
                    Logger.Debug(" > Video State changed to : {0}", _videoState.ToString());

                    Logger.Debug("PLAY !");
                    _videoPlayer.Play(xnaVideo);

                    IsPlaying = true;

                    CutsceneComponent.Instance.Enabled = true;
                    CutsceneComponent.Instance.Visible = true;

                    UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);
                    UiComponent.Instance.ForceHideCurrentComponent();
                    UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_CUTSCENE);

                    return true;
                } else {
                    Logger.Error("Video {0} not found", id);
                }
            } catch (Exception e) {
                Logger.Error(e, "Error while trying to play video {0}", id);
                // Only the exception path sets END here; a missing id leaves the state as it was.
                _videoState = VideoState.END;
            }

            TimerComponent.Instance.AddTimedCallback(100, () => {
                EndCutscene();
            });

            return false;
        }

        /// <summary>
        /// Clearing the callback first means the EndCutscene that follows the stop will not call
        /// back. The stop itself is carried out by the next Update.
        /// </summary>
        public override bool Abort()
        {
            _videoCallback = null;
            _requestStop = true;

            return true;
        }

        /// <summary>
        /// Tears down in a fixed order. Subtitles, scrolls and sound stop, the component is hidden,
        /// memory is collected and the UI is unfrozen before the callback runs, and the time factor
        /// is re-allowed only after the callback returns.
        /// </summary>
        private void EndCutscene()
        {
            Logger.Debug(" > End of cutscene : {0}", _videoState.ToString());

            if (_subtitlePlayer != null) {
                _subtitlePlayer.StopSubtitles();
            }

            if (_scrollerPlayer != null) {
                _scrollerPlayer.StopScrolls();
            }

            SoundMusicComponent.Instance.StopAll(false);

            CutsceneComponent.Instance.Enabled = false;
            CutsceneComponent.Instance.Visible = false;

            MemUtil.Collect(false);

            IsPlaying = false;

            UiComponent.Instance.UnfreezeGame();

            if(_videoCallback != null) {
            	_videoCallback();
            }

            MonogameComponent.GAME.TimeFactorAllowed = true;
        }

        #region ISubtitleDisplayer
        public SubtitleDialog GetSubtitle()
        {
            return UiComponent.Instance.GetSubtitleDialog();
        }

        public void ShowSubtitle(SubtitleDialog dialog)
        {
            // The reveal of both text and shadow starts when the dialog is displayed, not when it
            // is created.
            dialog.DisplayCallback = () => {
                dialog.TextBitmapText.StartReveal(0, game.ui.Dialog.DefaultLineCount, 0);
                dialog.TextShadowBitmapText.StartReveal(0, game.ui.Dialog.DefaultLineCount, 0);
            };

            UiComponent.Instance.ShowComponent(dialog);
        }

        /// <summary>
        /// Hides whatever UI component is current, regardless of the dialog passed in.
        /// </summary>
        public void HideSubtitle(SubtitleDialog dialog)
        {
            UiComponent.Instance.HideCurrentComponent();
        }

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

        #region IKeyListener
        public void KeyPressed(KeyEvent e)
        {
        }

        public void KeyLongPressed(KeyEvent e)
        {
        }

        public void KeyReleased(KeyEvent e)
        {
            if (InputComponent.KEY_MENU.IsTriggeredFor(e)) {
                // Stop requests within the first 2000 ms of playback position are ignored, so a
                // key still held when the video starts does not skip it.
                if (_videoPlayerTotalElapsedMilliseconds < 2000) {
                    Logger.Debug("Requesting stop canceled - too little time has passed");
                    return;
                }
                Logger.Debug("Requesting stop");
                _requestStop = true;
            }
        }
        #endregion

        #region IGamepadListener
        public void ButtonPressed(GamepadEvent gamepadEvent)
        {
        }

        public void ButtonLongPressed(GamepadEvent gamepadEvent)
        {
            // The gamepad back button needs a long press and is subject to the same 2000 ms guard
            // as the menu key.
            if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent)) {
                if (_videoPlayerTotalElapsedMilliseconds < 2000) {
                    Logger.Debug("Requesting stop canceled - too little time has passed");
                    return;
                }
                Logger.Debug("Requesting stop");
                _requestStop = true;
            }
        }

        public void ButtonReleased(GamepadEvent gamepadEvent)
        {
        }
        #endregion

        #region IMouseListener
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
        #endregion

        #region ITouchListener
        public void TouchPressed(TouchEvent e)
        {
        }

        /// <summary>
        /// A touch hold requests a stop at any playback time and cancels any pending pause.
        /// </summary>
        public void TouchHold(TouchEvent e)
        {
            _requestPause = false;
            _requestStop = true;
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
