/*
 * A short notice bar, centred at the top of its parent, that hides itself after a time. Setup
 * stores the string, and Display lays out the text and a border line under it, then starts a
 * one-second timer that calls Hide. Update recentres the toast every frame. While the toast is
 * visible, Update also hides it once more than twice the display time has passed.
 */
using game.font;
using game.logger;
using game.ninepatch;
using game.texture;
using game.timer;

namespace game.ui
{
    public class Toast : Ninepatch
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Toast));
        private static readonly int DEFAULT_Z = 1;
        private static readonly int TOAST_WIDTH = 300;
        private static readonly int TOAST_HEIGHT = 32;

        /// <summary>
        /// Milliseconds counted by Update since the last Display, which resets it.
        /// </summary>
        private int displayTimeElapsed;
        /// <summary>
        /// Milliseconds before the timer hides the toast; the fallback in Update uses twice this,
        /// 2000.
        /// </summary>
        private int displayTime = 1000;
        private TimedCallback currentTimedCallback;

        private string text;

        private Image line;

        private BitmapText textBitmapText;

        public Toast()
            : base("toast", NinepatchManager.Instance.GetNinepatchData("ui_dialog2_main"), 0, TOAST_HEIGHT, DEFAULT_Z, TOAST_WIDTH, TOAST_HEIGHT, true)
        {
            Visible = false;

            textBitmapText = new BitmapText("text-toast", BitmapFontsManager.Instance.GetFont(), "", 0, 0, DEFAULT_Z);
            AddChildComponent(textBitmapText);

            line = new Image("line", TextureManager.Instance.GetTexture("ui_dialog2_border"), 0, 0, 0);
            AddChildComponent(line);
        }

        public override void Display()
        {
            Width = TOAST_WIDTH;
            Height = TOAST_HEIGHT;

            textBitmapText.Text = text;
            // The text takes the width of the nine-patch's content area, inside its insets.
            textBitmapText.Width = ContentItem.Width;
            textBitmapText.X = 0;
            textBitmapText.Update(0);
            // Positions the text using its measured height, once Update(0) has laid it out with the
            // new string; the Update(0) below moves it there.
            textBitmapText.Y = textBitmapText.GetTextHeight() - textBitmapText.Font.UiHeight;

            // The toast's height is replaced by the text's measured height.
            Height = textBitmapText.GetTextHeight();

            Update(0);

            line.X = 0;
            // The border line sits one pixel below the first text line, shifted down by the top
            // inset; its width is the toast width less the left and right insets.
            line.Y = textBitmapText.Y + textBitmapText.Font.UiHeight + NinepatchData.SourceInsetTop + 1;
            line.Width = Width - (NinepatchData.SourceInsetLeft + NinepatchData.SourceInsetRight);

            // A toast shown again before it hides has its old timer marked done and replaced, so
            // only the newest timer can hide it.
            if (currentTimedCallback != null)
            {
                currentTimedCallback.Done = true;
                currentTimedCallback = null;
            }

            if (currentTimedCallback == null)
            {
                currentTimedCallback = new TimedCallbackImpl(displayTime, 1, false, () =>
                   {
                       Hide();
                   });

                TimerComponent.Instance.AddUpdatableCallback(currentTimedCallback, true);
            }

            displayTimeElapsed = 0;

            base.Display();
        }

        public override void Update(int elapsedMilliseconds)
        {
            // Recomputed each frame: centred across the parent and 4 pixels from its top. Example:
            // a parent 800 wide and a toast 300 wide give X = 250.
            X = (ParentItem.Width - Width) / 2;
            Y = 4;

            if (Visible)
            {
                displayTimeElapsed += elapsedMilliseconds;
                // The test is strictly greater, so exactly 2000 ms does not yet hide the toast.
                if (displayTimeElapsed > displayTime * 2)
                {
                    Hide();
                }
            }
            base.Update(elapsedMilliseconds);
        }

        public void Setup(string text)
        {
            Logger.Debug("setup toast with text :" + text);
            this.text = text;
        }
    }
}
