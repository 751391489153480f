// Stands in for Android.Net.Uri: a parsed URI reference. Like Android's, Parse takes any string; the scheme is what
// comes before the first ':', the host what follows "//" up to the next '/', ':', '?' or '#'.
namespace Android.Net {
    public class Uri : Java.Lang.Object {
        private readonly string _text;

        private Uri(string text) {
            _text = text;
        }

        public string Scheme {
            get {
                var colon = _text.IndexOf(':');
                return colon > 0 ? _text.Substring(0, colon) : null;
            }
        }

        public string Host {
            get {
                var start = _text.IndexOf("//");
                if (Scheme == null || start != Scheme.Length + 1) {
                    return null;
                }
                start += 2;
                var end = _text.IndexOfAny(new[] { '/', ':', '?', '#' }, start);
                return end < 0 ? _text.Substring(start) : _text.Substring(start, end - start);
            }
        }

        public static Uri Parse(string uriString) {
            return new Uri(uriString);
        }

        public override string ToString() {
            return _text;
        }
    }
}
