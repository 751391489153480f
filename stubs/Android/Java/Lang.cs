// Stands in for the Java.Lang bindings of .NET for Android: Java.Lang.Object (the base of bound Java objects),
// Throwable (a Java exception, which in the bindings is a .NET exception too) and the runtime exceptions the other
// stand-ins throw where Android's classes throw them.
using System;

namespace Java.Lang {
    public class Object : IDisposable {
        /// <summary>
        /// Lets go of the Java peer; a stand-in has none.
        /// </summary>
        public void Dispose() {
        }
    }

    public class Throwable : System.Exception {
        public Throwable(string message) : base(message) {
        }

        public Throwable(string message, System.Exception cause) : base(message, cause) {
        }

        /// <summary>
        /// Wraps a .NET exception, as the bindings do when one is handed to Java (here, to the log).
        /// </summary>
        public static Throwable FromException(System.Exception e) {
            return e as Throwable ?? new Throwable(e.GetType().FullName + ": " + e.Message, e);
        }
    }

    public class RuntimeException : Throwable {
        public RuntimeException(string message) : base(message) {
        }
    }

    public class IllegalStateException : RuntimeException {
        public IllegalStateException(string message) : base(message) {
        }
    }

    public class IllegalArgumentException : RuntimeException {
        public IllegalArgumentException(string message) : base(message) {
        }
    }
}
