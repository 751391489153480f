using System;
using game.input;
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;

namespace game.screen
{
    /// <summary>
    /// Full-screen logo shown at launch after the photosensitivity warning, for a fixed time or
    /// until a key, a pad button, a click or a tap skips it (not during its first half second);
    /// then its close callback runs once, or the start menu is shown.
    /// </summary>
    public class SplashScreen : UiItem
    {
        private static readonly int DefaultZ = 1;

        /// <summary>
        /// The splash picture; the start logo stands in when the content has none.
        /// </summary>
        private static readonly string SplashTexture = "ui_splash";
        private static readonly string FallbackTexture = "ui_logo_start_en";

        private readonly Image _blackBackgroundImage;
        private readonly Image _logoImage;

        private Action _closeCallback;
        private bool _closed;
        private int _timeDisplayed;

        /// <summary>
        /// Milliseconds the splash stays on screen.
        /// </summary>
        private readonly int _timer = 3000;

        /// <summary>
        /// Milliseconds before input may skip it, so the press that closed the warning does not.
        /// </summary>
        private readonly int _timeBeforeSkip = 500;

        public SplashScreen() : base("splash-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            Visible = false;

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            var texture = TextureManager.Instance.GetTexture(SplashTexture) ?? TextureManager.Instance.GetTexture(FallbackTexture);
            _logoImage = new Image("splash-logo", texture, 0, 0, DefaultZ);
            AddChildComponent(_logoImage);

            KeyListener = new KeyAdapter
            {
                KeyPressedAction = e => Skip()
            };
            GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = gamepadEvent => Skip()
            };
            MouseListener = new MouseAdapter
            {
                MouseClickedAction = e => Skip()
            };
            TouchListener = new TouchAdapter
            {
                TouchTappedAction = e => Skip()
            };
        }

        public override void Display()
        {
            _timeDisplayed = 0;
            _closed = false;

            // Layout before showing, so the first frame is in place; Update(0) does not advance
            // the timer.
            Update(0);

            base.Display();

            Inputable = true;
        }

        public override void Update(int elapsedMilliseconds)
        {
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            X = 0;
            Y = 0;

            _blackBackgroundImage.X = 0;
            _blackBackgroundImage.Y = 0;
            _blackBackgroundImage.Width = Width;
            _blackBackgroundImage.Height = Height;

            _logoImage.X = (Width - _logoImage.Width) / 2;
            _logoImage.Y = (Height - _logoImage.Height) / 2;

            _timeDisplayed += elapsedMilliseconds;
            if (_timeDisplayed > _timer)
            {
                Close();
            }

            base.Update(elapsedMilliseconds);
        }

        private void Skip()
        {
            if (_timeDisplayed >= _timeBeforeSkip)
            {
                Close();
            }
        }

        /// <summary>
        /// Runs once per display: the screen keeps updating while it fades out.
        /// </summary>
        private void Close()
        {
            if (_closed)
            {
                return;
            }

            _closed = true;
            Inputable = false;
            if (_closeCallback != null)
            {
                _closeCallback();
            }
            else
            {
                UiComponent.Instance.ShowStartMenu();
            }
        }

        public override void Hide()
        {
            Inputable = false;

            base.Hide();
        }

        public Action CloseCallback
        {
            get => _closeCallback;
            set => _closeCallback = value;
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
