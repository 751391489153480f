using System;
using game.input;
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;

namespace game.screen
{
    /// <summary>
    /// Full-screen page on black shown for a fixed time, or until a key, a pad button, a click or a
    /// tap skips it once its first moments are over; then its close callback runs once, or
    /// CloseWithoutCallback.
    /// </summary>
    public abstract class TimedScreen : UiItem
    {
        protected static readonly int DefaultZ = 1;

        private readonly Image _blackBackgroundImage;

        private Action _closeCallback;
        private bool _closed;
        private int _timeDisplayed;

        /// <summary>
        /// Milliseconds the page stays on screen.
        /// </summary>
        private readonly int _displayTime;

        /// <summary>
        /// Milliseconds before input may skip it, so the press that opened it does not.
        /// </summary>
        private readonly int _timeBeforeSkip;

        protected TimedScreen(string id, int displayTime, int timeBeforeSkip) : base(id, 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            _displayTime = displayTime;
            _timeBeforeSkip = timeBeforeSkip;
            Visible = false;

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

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

            Layout();

            _timeDisplayed += elapsedMilliseconds;
            if (_timeDisplayed > _displayTime)
            {
                Close();
            }

            base.Update(elapsedMilliseconds);
        }

        /// <summary>
        /// Places the page's own items in its current size.
        /// </summary>
        protected abstract void Layout();

        /// <summary>
        /// What closing does when no callback is set.
        /// </summary>
        protected abstract void CloseWithoutCallback();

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
                CloseWithoutCallback();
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
