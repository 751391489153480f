// Stands in for the storage of Segment's Analytics-CSharp (Segment.Analytics.Utilities): where the events wait to
// be sent, on this machine. Here they stay: each event is appended as one line of JSON to
// PERSISTENT_DATA_PATH/segment.data/WRITE_KEY/events.jsonl; the anonymous id is made once and kept beside it in
// anonymousId.txt.
using System;
using System.IO;
using Segment.Serialization;

namespace Segment.Analytics.Utilities {
    public sealed class Storage {
        private static readonly object Lock = new object();
        private readonly string _folder;
        private string _anonymousId;

        public Storage(string persistentDataPath, string writeKey) {
            _folder = Path.Combine(persistentDataPath, "segment.data", writeKey);
        }

        /// <summary>
        /// The file the events are recorded in.
        /// </summary>
        public string EventsFile => Path.Combine(_folder, "events.jsonl");

        public string AnonymousId {
            get {
                lock (Lock) {
                    if (_anonymousId != null) {
                        return _anonymousId;
                    }
                    var file = Path.Combine(_folder, "anonymousId.txt");
                    if (File.Exists(file)) {
                        _anonymousId = File.ReadAllText(file).Trim();
                    }
                    if (string.IsNullOrEmpty(_anonymousId)) {
                        _anonymousId = Guid.NewGuid().ToString();
                        Directory.CreateDirectory(_folder);
                        File.WriteAllText(file, _anonymousId);
                    }
                    return _anonymousId;
                }
            }
        }

        internal void Record(JsonObject rawEvent) {
            lock (Lock) {
                Directory.CreateDirectory(_folder);
                File.AppendAllText(EventsFile, rawEvent + Environment.NewLine);
            }
        }
    }
}
