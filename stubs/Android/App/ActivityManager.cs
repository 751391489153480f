// Stands in for Android.App.ActivityManager (Context.ActivityService): the memory figures, read from this machine.
// Total and available memory come from /proc/meminfo; the per-app memory class is the managed heap's limit; memory
// is low when use passes the runtime's own high-memory-load threshold.
using System;
using System.IO;

namespace Android.App {
    public class ActivityManager : Java.Lang.Object {
        private const long MegaByte = 1024 * 1024;

        internal ActivityManager() {
        }

        public int MemoryClass => (int) (GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / MegaByte);

        public int LargeMemoryClass => MemoryClass;

        public void GetMemoryInfo(MemoryInfo outInfo) {
            long total = 0;
            long available = 0;
            foreach (var line in File.ReadLines("/proc/meminfo")) {
                if (line.StartsWith("MemTotal:")) {
                    total = Kilobytes(line) * 1024;
                } else if (line.StartsWith("MemAvailable:")) {
                    available = Kilobytes(line) * 1024;
                }
            }
            var gc = GC.GetGCMemoryInfo();
            var highLoad = (double) gc.HighMemoryLoadThresholdBytes / gc.TotalAvailableMemoryBytes;
            outInfo.TotalMem = total;
            outInfo.AvailMem = available;
            outInfo.LowMemory = total - available >= highLoad * total;
        }

        private static long Kilobytes(string line) {
            // "MemTotal:       16314276 kB"
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            return long.Parse(parts[1]);
        }

        public class MemoryInfo : Java.Lang.Object {
            public long TotalMem { get; internal set; }

            public long AvailMem { get; internal set; }

            public bool LowMemory { get; internal set; }
        }
    }
}
