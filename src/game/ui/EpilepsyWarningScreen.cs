/*
 * Shows a centered warning image with centered warning text for a fixed time, then runs the close
 * callback or opens the in-game menu. Display lays the screen out once before showing it, and
 * Update repositions the children every frame and adds up the displayed time.
 */
using System;
using game.input;
using game.font;
using game.texture;
using game.text;

namespace game.ui
{
    public class EpilepsyWarningScreen : UiItem
    {
        private static readonly int DefaultZ = 1;

        private static readonly int MenuWidth = 300;
        private static readonly int MenuHeight = 220;

        private static readonly int ButtonWidth = 160;
        private static readonly int ButtonSeparate = 2;

        private readonly Image _warningImage;
        private readonly BitmapText _textWarning;

        private Action _closeCallback;

        private int _timeDisplayed;
        /// <summary>
        /// Display time in milliseconds before the screen runs its close action.
        /// </summary>
        private readonly int _timer = 5000;

        public EpilepsyWarningScreen() : base("epilepsy-container", 0, 0,
            DefaultZ, 1000, 1000, 1, false)
        {
            this.Visible = false;

            BitmapFontData bitmapFontData = BitmapFontsManager.Instance.GetFont();

            this._warningImage = new Image("warning", TextureManager.Instance.GetTexture("ui_epileptic_warning"), 0, 0, 0);
            this.AddChildComponent(this._warningImage);
            
            this._textWarning = new BitmapText("warning-text", bitmapFontData, TextManager.Instance.GetText("warning.epilepsy", null, false, false),
                0, 0, 0, MenuWidth, MenuHeight, true);
            this._textWarning.SetAlignCenter();
            this.AddChildComponent(this._textWarning);
        }

        public override void Display()
        {
            // A zero-time Update positions the children before the first draw.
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

            this._warningImage.X = (Width - _warningImage.Width) / 2;
            // The image is shifted 64 units from the vertical center, and the text is placed at
            // the image's Y minus 16.
            this._warningImage.Y = (Height - _warningImage.Height) / 2 + 64;

            this._textWarning.X = (Width - _textWarning.Width) / 2;
            this._textWarning.Y = this._warningImage.Y - 16;

            this._timeDisplayed += elapsedMilliseconds;

            // Past 5000 ms the counter resets to 0, so if nothing hides the screen, the close
            // action repeats every 5 seconds.
            if(this._timeDisplayed > this._timer)
            {
                this._timeDisplayed = 0;
                
                if(this._closeCallback != null)
                {
                    this._closeCallback();
                }
                else
                {
                    // Without a callback, the screen falls back to showing the in-game menu.
                    UiComponent.Instance.ShowInGameMenu();
                }
            }

            base.Update(elapsedMilliseconds);
        }

        public override void Hide()
        {
            // Hide turns input off, and Display turns it back on.
            Inputable = false;

            base.Hide();
        }

        public Action CloseCallback
        {
            get{
                return this._closeCallback;
            }
            set{
                _closeCallback = value;
            }
        }

        public override TextureAtlas TextureAtlas
        {
            get{
                return UiComponent.UiAtlas;
            }
        }
    }
}
