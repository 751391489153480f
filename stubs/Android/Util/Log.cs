// Stands in for Android.Util.Log: the system log (logcat). Each line goes to the process's standard error stream in
// logcat's brief form, "I/TAG: message", a throwable's stack trace after the message. It writes to the stream
// itself, not through Console.Error, which the app redirects into its own log file.
using System;
using System.IO;

namespace Android.Util {
    public static class Log {
        private static readonly TextWriter Logcat = TextWriter.Synchronized(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });

        public static void Verbose(string tag, string msg) {
            Write('V', tag, msg, null);
        }

        public static void Verbose(string tag, Java.Lang.Throwable tr, string msg) {
            Write('V', tag, msg, tr);
        }

        public static void Debug(string tag, string msg) {
            Write('D', tag, msg, null);
        }

        public static void Debug(string tag, Java.Lang.Throwable tr, string msg) {
            Write('D', tag, msg, tr);
        }

        public static void Info(string tag, string msg) {
            Write('I', tag, msg, null);
        }

        public static void Info(string tag, Java.Lang.Throwable tr, string msg) {
            Write('I', tag, msg, tr);
        }

        public static void Warn(string tag, string msg) {
            Write('W', tag, msg, null);
        }

        public static void Warn(string tag, Java.Lang.Throwable tr, string msg) {
            Write('W', tag, msg, tr);
        }

        public static void Error(string tag, string msg) {
            Write('E', tag, msg, null);
        }

        public static void Error(string tag, Java.Lang.Throwable tr, string msg) {
            Write('E', tag, msg, tr);
        }

        private static void Write(char priority, string tag, string msg, Java.Lang.Throwable tr) {
            var text = tr == null ? msg : msg + "\n" + (tr.InnerException ?? tr);
            foreach (var line in (text ?? "").Split('\n')) {
                Logcat.WriteLine("{0}/{1}: {2}", priority, tag, line.TrimEnd('\r'));
            }
        }
    }
}
