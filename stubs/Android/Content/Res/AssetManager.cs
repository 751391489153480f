// Stands in for Android.Content.Res.AssetManager and AssetFileDescriptor: the APK's assets, which on this host are
// the files in the app's folder (where the game's content is, as TitleContainer reads it). Opening one gives the
// file itself, from offset 0, as an uncompressed asset is opened on a device.
using System.IO;

namespace Android.Content.Res {
    public class AssetManager : Java.Lang.Object {
        private readonly string _root;

        internal AssetManager(string root) {
            _root = root;
        }

        public AssetFileDescriptor OpenFd(string fileName) {
            var path = PathOf(fileName);
            if (!File.Exists(path)) {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
        }

        internal string PathOf(string fileName) {
            return Path.Combine(_root, fileName);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long startOffset, long length) {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StartOffset { get; }

        public long Length { get; }

        /// <summary>
        /// Nothing is held open on this host.
        /// </summary>
        public void Close() {
        }
    }
}
