// Stands in for Segment's Analytics-CSharp (Segment.Analytics) as the app calls it: identify, track, screen and
// group events go through the plugins added (by type: Before, then Enrichment, then the others) and are recorded
// on this machine, one JSON line per event, in PERSISTENT_DATA_PATH/segment.data/WRITE_KEY/events.jsonl (see
// Utilities.Storage); nothing is sent over the network. The anonymous id is made once and kept there too; the user
// id is that of the last Identify.
using System;
using System.Collections.Generic;
using System.Linq;
using Segment.Analytics.Utilities;
using Segment.Serialization;

namespace Segment.Analytics {
    public class Configuration {
        /// <summary>
        /// flushAt and flushInterval are ignored in this stub; in Segment's library they set how
        /// many events, or how many seconds, trigger a flush.
        /// </summary>
        public Configuration(string writeKey, string persistentDataPath, int flushAt = 20, int flushInterval = 30) {
            WriteKey = writeKey;
            PersistentDataPath = persistentDataPath;
        }

        public string WriteKey { get; }

        public string PersistentDataPath { get; }
    }

    public enum PluginType {
        Before,
        Enrichment,
        Destination,
        After,
        Utility
    }

    public abstract class Plugin {
        public abstract PluginType type { get; }

        public Analytics analytics { get; internal set; }

        public virtual RawEvent Execute(RawEvent incomingEvent) {
            return incomingEvent;
        }
    }

    public abstract class RawEvent {
        public abstract string type { get; }

        public string anonymousId;
        public string messageId;
        public string userId;
        public string timestamp;
        public JsonObject context = new JsonObject();

        internal virtual JsonObject ToJson() {
            return new JsonObject {
                { "type", type },
                { "messageId", messageId },
                { "anonymousId", anonymousId },
                { "userId", userId },
                { "timestamp", timestamp },
                { "context", context ?? new JsonObject() }
            };
        }
    }

    public sealed class TrackEvent : RawEvent {
        public string @event;
        public JsonObject properties;

        public override string type => "track";

        internal override JsonObject ToJson() {
            var json = base.ToJson();
            json["event"] = @event;
            json["properties"] = properties ?? new JsonObject();
            return json;
        }
    }

    public sealed class ScreenEvent : RawEvent {
        public string name;
        public string category;
        public JsonObject properties;

        public override string type => "screen";

        internal override JsonObject ToJson() {
            var json = base.ToJson();
            json["name"] = name;
            json["category"] = category;
            json["properties"] = properties ?? new JsonObject();
            return json;
        }
    }

    public sealed class IdentifyEvent : RawEvent {
        public JsonObject traits;

        public override string type => "identify";

        internal override JsonObject ToJson() {
            var json = base.ToJson();
            json["traits"] = traits ?? new JsonObject();
            return json;
        }
    }

    public sealed class GroupEvent : RawEvent {
        public string groupId;
        public JsonObject traits;

        public override string type => "group";

        internal override JsonObject ToJson() {
            var json = base.ToJson();
            json["groupId"] = groupId;
            json["traits"] = traits ?? new JsonObject();
            return json;
        }
    }

    public class Analytics {
        private readonly object _lock = new object();
        private readonly List<Plugin> _plugins = new List<Plugin>();
        private readonly Storage _storage;
        private string _userId;

        public Analytics(Configuration configuration) {
            _storage = new Storage(configuration.PersistentDataPath, configuration.WriteKey);
        }

        public Analytics Add(Plugin plugin) {
            lock (_lock) {
                plugin.analytics = this;
                _plugins.Add(plugin);
            }
            return this;
        }

        /// <summary>
        /// Only the user id is kept here, whereas Segment's library also stores the traits as user
        /// info.
        /// </summary>
        public void Identify(string userId, JsonObject traits = null) {
            lock (_lock) {
                _userId = userId;
            }
            Process(new IdentifyEvent { traits = traits });
        }

        public void Track(string name, JsonObject properties = null) {
            Process(new TrackEvent { @event = name, properties = properties });
        }

        public void Screen(string title, JsonObject properties = null, string category = "") {
            Process(new ScreenEvent { name = title, category = category, properties = properties });
        }

        public void Group(string groupId, JsonObject traits = null) {
            Process(new GroupEvent { groupId = groupId, traits = traits });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread, whereas Segment's library processes events
        /// asynchronously. Destination, After and Utility plugins run together in insertion order
        /// here, while Segment's library runs destinations before After plugins.
        /// </summary>
        private void Process(RawEvent rawEvent) {
            List<Plugin> plugins;
            lock (_lock) {
                rawEvent.userId = _userId;
                plugins = _plugins.OrderBy(p => p.type == PluginType.Before ? 0 : p.type == PluginType.Enrichment ? 1 : 2).ToList();
            }
            rawEvent.anonymousId = _storage.AnonymousId;
            rawEvent.messageId = Guid.NewGuid().ToString();
            rawEvent.timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            foreach (var plugin in plugins) {
                rawEvent = plugin.Execute(rawEvent);
                if (rawEvent == null) {
                    // A plugin may drop the event.
                    return;
                }
            }
            _storage.Record(rawEvent.ToJson());
        }
    }
}
