// Stands in for Android.Widget.TextView: a line of text. It keeps its text, size, typeface, gravity, colour and
// shadow; its width, when it wraps its content, is the text's, measured with its typeface (see
// Android.Graphics.Paint). On this host one sp is one pixel (a screen of density 1). Each line of its text is drawn
// on one line (the app's own code splits long subtitles); the shadow is not blurred; font padding is left out.
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Widget {
    public class TextView : View {
        public TextView(Context context) : base(context) {
        }

        public string Text { get; set; } = "";

        /// <summary>
        /// Set in sp, read in pixels, as on Android.
        /// </summary>
        public float TextSize { get; set; } = 14;

        public Typeface Typeface { get; private set; }

        public GravityFlags Gravity { get; set; }

        public void SetTypeface(Typeface tf, TypefaceStyle style) {
            Typeface = tf;
        }

        internal Color TextColor { get; private set; } = new Color(0xFF, 0xFF, 0xFF, 0xFF);

        internal (float dx, float dy, Color color)? Shadow { get; private set; }

        public void SetTextColor(Color color) {
            TextColor = color;
        }

        public void SetMaxLines(int maxLines) {
        }

        public void SetIncludeFontPadding(bool includepad) {
        }

        public void SetShadowLayer(float radius, float dx, float dy, Color color) {
            Shadow = (dx, dy, color);
        }

        internal override int MeasureContent(bool horizontal, int offered) {
            if (!horizontal) {
                return offered;
            }
            var paint = new Paint();
            paint.SetTypeface(Typeface);
            paint.TextSize = TextSize;
            var bounds = new Rect();
            paint.GetTextBounds(Text ?? "", 0, (Text ?? "").Length, bounds);
            return System.Math.Min(offered, bounds.Width() + PaddingLeftRight);
        }
    }

    public class Toast : Java.Lang.Object {
        private readonly string _text;

        private Toast(string text) {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) {
            return new Toast(text);
        }

        /// <summary>
        /// Shows the toast: here it goes to the system log, as the screen is the game's.
        /// </summary>
        public void Show() {
            Android.Util.Log.Info("Toast", _text);
        }
    }

    public enum ToastLength {
        Long = 1
    }
}
