// Stands in for Android.Graphics.Typeface: a font, here the TrueType file it was made from. Without one, text is
// measured with the system's default sans font (Debian's DejaVu Sans, where Android would use Roboto).
namespace Android.Graphics {
    public class Typeface : Java.Lang.Object {
        internal const string DefaultFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        private Typeface(string file) {
            File = file;
        }

        internal string File { get; }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) {
            var file = mgr.PathOf(path);
            if (!System.IO.File.Exists(file)) {
                throw new Java.Lang.RuntimeException("Font asset not found " + path);
            }
            return new Typeface(file);
        }
    }

    public enum TypefaceStyle {
        Normal = 0,
        Bold = 1
    }
}
