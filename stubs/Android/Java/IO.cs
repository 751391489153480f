// Stands in for the Java.IO bindings: File (the folders Context hands out), FileDescriptor (an open asset, here the
// file on this machine that it names) and the IO exceptions Android's asset and media classes throw.
namespace Java.IO {
    public class File {
        public File(string path) {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }

    public sealed class FileDescriptor {
        internal FileDescriptor(string path) {
            Path = path;
        }

        internal string Path { get; }
    }

    public class IOException : Java.Lang.Throwable {
        public IOException(string message) : base(message) {
        }
    }

    public class FileNotFoundException : IOException {
        public FileNotFoundException(string message) : base(message) {
        }
    }
}
