using game.font;
using game.text;
using game.texture;
using game.ui;
using game.ui.control.menu;

namespace game.screen
{
    /// <summary>
    /// Brightness calibration of the options: a calibration picture with instructions to set the
    /// screen's brightness until its darkest symbol is barely visible. Back (or any close) runs
    /// the close callback, which returns to the options.
    /// </summary>
    public class GammaScreen : MenuScreen
    {
        private static readonly int MenuWidth = 300;
        private static readonly int MenuHeight = 210;

        private readonly Image _calibrationImage;
        private readonly BitmapText _helpText;

        public GammaScreen() : base("gamma-container", "text.options.gamma", "ui_ico_options", "ui_start_background_extras", MenuWidth, MenuHeight)
        {
            _calibrationImage = new Image("gamma-calibration", TextureManager.Instance.GetTexture("ui_gamma_calibration"));
            Menu.AddChildComponent(_calibrationImage);

            _helpText = new BitmapText("gamma-help", SimpleFont, TextManager.Instance.GetText("text.options.gamma.help"),
                ContentPadding, 0, 0, ContentAreaWidth, 0, true);
            _helpText.SetAlignCenter();
            Menu.AddChildComponent(_helpText);

            Navigator.Add(CloseButton);
        }

        public override void Update(int elapsedMilliseconds)
        {
            // The picture is centred in the space between the back button and the title, the
            // text under the title.
            _helpText.X = ContentPadding;
            _helpText.Y = ContentAreaTop - SimpleFont.UiHeight;

            int pictureTop = _helpText.Y - _helpText.GetTextHeight() + SimpleFont.UiHeight - ContentPadding;
            _calibrationImage.X = (Menu.ContentItem.Width - _calibrationImage.Width) / 2;
            _calibrationImage.Y = ContentAreaBottom + (pictureTop - ContentAreaBottom - _calibrationImage.Height) / 2;

            base.Update(elapsedMilliseconds);
        }
    }
}
