using System;
using System.Collections.Generic;
using game.batch;
using game.logger;
using game.sprite;
using game.timer;
using Microsoft.Xna.Framework;

namespace game.component
{
    /// <summary>
    /// Fades the screen to black (StartFadeIn) and back (StartFadeOut). Listeners are told when
    /// a fade starts and finishes; they stay registered until removed.
    /// </summary>
    public class ScreenFaderComponent : OverlayComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ScreenFaderComponent));

        private static readonly Lazy<ScreenFaderComponent> Lazy = new Lazy<ScreenFaderComponent>(() => new ScreenFaderComponent());

        public static ScreenFaderComponent Instance => Lazy.Value;

        private readonly List<ICallbackListener> _listeners = new List<ICallbackListener>();
        private readonly Quad _quad = new Quad(0f, 0f, 0f, 1f, 1f, null, Color.Transparent);

        private float _alpha;
        private float _startAlpha;
        private float _targetAlpha;
        private int _duration;
        private int _elapsed;
        private bool _fading;

        private ScreenFaderComponent() : base("ScreenFaderComponent")
        {
        }

        /// <summary>
        /// How black the screen is, from 0 (clear) to 1.
        /// </summary>
        public float Alpha => _alpha;

        public Color FadeColor { get; set; } = Color.Black;

        public bool HasFadeListener()
        {
            return _listeners.Count > 0;
        }

        public void AddFadeListener(ICallbackListener listener)
        {
            if (listener != null && !_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void RemoveFadeListener(ICallbackListener listener)
        {
            _listeners.Remove(listener);
        }

        /// <summary>
        /// True while a fade runs or the screen is not clear.
        /// </summary>
        public bool HasFadeOngoing()
        {
            return _fading || _alpha > 0f;
        }

        /// <summary>
        /// Fades to black in the given time.
        /// </summary>
        public void StartFadeIn(int milliseconds)
        {
            StartFade(1f, milliseconds);
        }

        /// <summary>
        /// Fades from black back to the game in the given time.
        /// </summary>
        public void StartFadeOut(int milliseconds)
        {
            StartFade(0f, milliseconds);
        }

        /// <summary>
        /// Sets the screen black or clear at once, without telling the listeners.
        /// </summary>
        public void SetBlack(bool black)
        {
            _fading = false;
            _alpha = black ? 1f : 0f;
        }

        private void StartFade(float target, int milliseconds)
        {
            if (_fading)
            {
                Notify(listener => listener.OnCancel());
            }
            _startAlpha = _alpha;
            _targetAlpha = target;
            _duration = Math.Max(0, milliseconds);
            _elapsed = 0;
            _fading = true;
            Notify(listener => listener.OnStart());
        }

        public override void Update(GameTime gameTime)
        {
            if (_fading)
            {
                _elapsed += GameTimer.ElapsedMilliseconds;
                float progress = _duration == 0 ? 1f : Math.Min(1f, (float)_elapsed / _duration);
                _alpha = MathHelper.Lerp(_startAlpha, _targetAlpha, progress);
                Notify(listener => listener.OnProgress(progress));
                if (progress >= 1f)
                {
                    _fading = false;
                    _alpha = _targetAlpha;
                    Notify(listener => listener.OnFinish());
                }
            }
            base.Update(gameTime);
        }

        private void Notify(Action<ICallbackListener> action)
        {
            // Listeners may remove themselves (or add others) while being told.
            foreach (var listener in _listeners.ToArray())
            {
                try
                {
                    action(listener);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Error in a fade listener");
                }
            }
        }

        protected override void FillQuads(Batches batches)
        {
            if (_alpha <= 0f)
            {
                return;
            }
            _quad.Width = ScreenWidth;
            _quad.Height = ScreenHeight;
            _quad.ComputeVerticesPosition();
            _quad.SetVerticesColor(new Color(FadeColor, _alpha));
            batches.AddQuad(_quad, false);
        }

        public override void Reset()
        {
            _fading = false;
            _alpha = 0f;
            _listeners.Clear();
        }
    }
}
