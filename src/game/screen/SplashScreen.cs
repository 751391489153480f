using game.texture;
using game.ui;

namespace game.screen
{
    /// <summary>
    /// Full-screen logo shown at launch after the photosensitivity warning, for three seconds or
    /// until skipped (not during its first half second); then its close callback runs once, or the
    /// start menu is shown.
    /// </summary>
    public class SplashScreen : TimedScreen
    {
        /// <summary>
        /// The splash picture; the start logo stands in when the content has none.
        /// </summary>
        private static readonly string SplashTexture = "ui_splash";
        private static readonly string FallbackTexture = "ui_logo_start_en";

        private readonly Image _logoImage;

        public SplashScreen() : base("splash-container", 3000, 500)
        {
            var texture = TextureManager.Instance.GetTexture(SplashTexture) ?? TextureManager.Instance.GetTexture(FallbackTexture);
            _logoImage = new Image("splash-logo", texture, 0, 0, DefaultZ);
            AddChildComponent(_logoImage);
        }

        protected override void Layout()
        {
            _logoImage.X = (Width - _logoImage.Width) / 2;
            _logoImage.Y = (Height - _logoImage.Height) / 2;
        }

        protected override void CloseWithoutCallback()
        {
            UiComponent.Instance.ShowStartMenu();
        }
    }
}
