using game.font;
using game.text;
using game.texture;
using game.ui;

namespace game.screen
{
    /// <summary>
    /// Notice shown before a new story starts: the game saves by itself, and the save icon shows
    /// while it does. It closes after five seconds, or when skipped once it has been read for a
    /// second; then its close callback runs once (starting the story), or the screen is hidden.
    /// </summary>
    public class WarningSaveScreen : TimedScreen
    {
        private static readonly int TextWidth = 300;
        private static readonly int TextHeight = 120;

        private readonly Image _iconImage;
        private readonly BitmapText _text;

        public WarningSaveScreen() : base("warning-save-container", 5000, 1000)
        {
            _iconImage = new Image("save-icon", TextureManager.Instance.GetTexture("ui_ico_save"), 0, 0, DefaultZ);
            AddChildComponent(_iconImage);

            _text = new BitmapText("warning-save-text", BitmapFontsManager.Instance.GetFont(),
                TextManager.Instance.GetText("warning.save", null, false, false), 0, 0, 0, TextWidth, TextHeight, true);
            _text.SetAlignCenter();
            AddChildComponent(_text);
        }

        protected override void Layout()
        {
            // The icon sits a little above the centre, the text just under it.
            _iconImage.X = (Width - _iconImage.Width) / 2;
            _iconImage.Y = (Height - _iconImage.Height) / 2 + 32;

            _text.X = (Width - _text.Width) / 2;
            _text.Y = _iconImage.Y - 16;
        }

        protected override void CloseWithoutCallback()
        {
            UiComponent.Instance.HideCurrentComponent();
        }
    }
}
