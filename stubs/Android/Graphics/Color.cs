// Stands in for Android.Graphics.Color (the ARGB colour value type) and Android.Graphics.Format (pixel formats, of
// which a SurfaceView's default, RGB 565, is the one used).
namespace Android.Graphics {
    public readonly struct Color {
        public Color(int r, int g, int b, int a) {
            R = (byte) r;
            G = (byte) g;
            B = (byte) b;
            A = (byte) a;
        }

        public static Color LightGray => new Color(0xCC, 0xCC, 0xCC, 0xFF);

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public byte A { get; }
    }

    public enum Format {
        Rgb565 = 4
    }
}
