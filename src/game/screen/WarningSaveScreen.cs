using System;
using game.font;
using game.input;
using game.text;
using game.texture;
using game.ui;
using Microsoft.Xna.Framework;

namespace game.screen
{
    /// <summary>
    /// Notice shown before a new story starts: the game saves by itself, and the save icon shows
    /// while it does. It closes after a fixed time, or on a key, a pad button, a click or a tap
    /// once it has been read for a second; then its close callback runs once (starting the story),
    /// or the screen is hidden.
    /// </summary>
    public class WarningSaveScreen : UiItem
    {
        private static readonly int DefaultZ = 1;
        private static readonly int TextWidth = 300;
        private static readonly int TextHeight = 120;

        private readonly Image _blackBackgroundImage;
        private readonly Image _iconImage;
        private readonly BitmapText _text;

        private Action _closeCallback;
        private bool _closed;
        private int _timeDisplayed;

        /// <summary>
        /// Milliseconds the notice stays on screen.
        /// </summary>
        private readonly int _timer = 5000;

        private readonly int _timeBeforeSkip = 1000;

        public WarningSaveScreen() : base("warning-save-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            Visible = false;

            _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0, DefaultZ);
            _blackBackgroundImage.ColorSet(Color.Black);
            AddChildComponent(_blackBackgroundImage);

            _iconImage = new Image("save-icon", TextureManager.Instance.GetTexture("ui_ico_save"), 0, 0, DefaultZ);
            AddChildComponent(_iconImage);

            _text = new BitmapText("warning-save-text", BitmapFontsManager.Instance.GetFont(),
                TextManager.Instance.GetText("warning.save", null, false, false), 0, 0, 0, TextWidth, TextHeight, true);
            _text.SetAlignCenter();
            AddChildComponent(_text);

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

            // The icon sits a little above the centre, the text just under it.
            _iconImage.X = (Width - _iconImage.Width) / 2;
            _iconImage.Y = (Height - _iconImage.Height) / 2 + 32;

            _text.X = (Width - _text.Width) / 2;
            _text.Y = _iconImage.Y - 16;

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
                UiComponent.Instance.HideCurrentComponent();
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
