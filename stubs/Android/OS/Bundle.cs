// Stands in for Android.OS.Bundle: named values, here the string extras of an Intent.
using System.Collections.Generic;

namespace Android.OS {
    /// <summary>
    /// Holds only string values, unlike Android's Bundle, which stores many value types.
    /// </summary>
    public class Bundle : Java.Lang.Object {
        private readonly Dictionary<string, string> _values;

        public Bundle() {
            _values = new Dictionary<string, string>();
        }

        public Bundle(Bundle b) {
            _values = new Dictionary<string, string>(b._values);
        }

        public ICollection<string> KeySet() {
            return _values.Keys;
        }

        public string GetString(string key) {
            return _values.TryGetValue(key, out var value) ? value : null;
        }

        public void PutString(string key, string value) {
            _values[key] = value;
        }
    }
}
