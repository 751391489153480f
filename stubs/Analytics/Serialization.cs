// Stands in for Segment's Serialization.NET (Segment.Serialization) as the app calls it, over System.Text.Json:
// JSON values (JsonElement: primitives, JsonNull, JsonObject) made implicitly from strings, numbers and
// booleans, written as JSON text by ToString; and JsonUtility, which reads a JSON text into a class's public fields
// and properties (names as written) and writes one. FromJson is lenient as the app needs it: a member whose JSON
// value does not fit its type keeps its default value instead of failing the whole text; text that is not JSON
// throws JsonException, and "null" gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Segment.Serialization {
    public abstract class JsonElement {
        internal abstract JsonNode ToNode();

        public override string ToString() {
            return ToNode()?.ToJsonString() ?? "null";
        }

        public static implicit operator JsonElement(string value) => value == null ? (JsonElement) JsonNull.Instance : new JsonPrimitive(JsonValue.Create(value));

        public static implicit operator JsonElement(bool value) => new JsonPrimitive(JsonValue.Create(value));

        public static implicit operator JsonElement(int value) => new JsonPrimitive(JsonValue.Create(value));

        public static implicit operator JsonElement(long value) => new JsonPrimitive(JsonValue.Create(value));

        public static implicit operator JsonElement(float value) => new JsonPrimitive(JsonValue.Create(value));

        public static implicit operator JsonElement(double value) => new JsonPrimitive(JsonValue.Create(value));
    }

    public sealed class JsonPrimitive : JsonElement {
        private readonly JsonValue _value;

        internal JsonPrimitive(JsonValue value) {
            _value = value;
        }

        internal override JsonNode ToNode() {
            return _value.DeepClone();
        }
    }

    public sealed class JsonNull : JsonElement {
        public static readonly JsonNull Instance = new JsonNull();

        private JsonNull() {
        }

        internal override JsonNode ToNode() {
            return null;
        }
    }

    /// <summary>
    /// Named values in the order they were added. Adding a name already there replaces its value.
    /// </summary>
    public class JsonObject : JsonElement, IEnumerable<KeyValuePair<string, JsonElement>> {
        private readonly OrderedDictionary<string, JsonElement> _content = new OrderedDictionary<string, JsonElement>();

        public JsonElement this[string key] {
            get => _content[key];
            set => _content[key] = value ?? JsonNull.Instance;
        }

        public ICollection<string> Keys => _content.Keys;

        public void Add(string key, JsonElement value) {
            this[key] = value;
        }

        public bool ContainsKey(string key) {
            return _content.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<string, JsonElement>> GetEnumerator() {
            return _content.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        internal override JsonNode ToNode() {
            var node = new System.Text.Json.Nodes.JsonObject();
            foreach (var pair in _content) {
                node[pair.Key] = pair.Value.ToNode();
            }
            return node;
        }
    }

    public static class JsonUtility {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) {
            var node = JsonNode.Parse(json);
            return (T) Bind(node, typeof(T));
        }

        public static string ToJson(object value) {
            return JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object), Options);
        }

        /// <summary>
        /// The node as the type: as System.Text.Json reads it, or else, for a class read from a JSON object, member by
        /// member, each that cannot be read keeping its default.
        /// </summary>
        private static object Bind(JsonNode node, Type type) {
            if (node == null) {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            try {
                return node.Deserialize(type, Options);
            } catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is NotSupportedException || e is FormatException) {
            }
            if (node is System.Text.Json.Nodes.JsonObject obj && !type.IsPrimitive && type != typeof(string) && !type.IsArray) {
                object result;
                try {
                    result = Activator.CreateInstance(type, true);
                } catch (MissingMethodException) {
                    return Default(type);
                }
                foreach (var pair in obj) {
                    var field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                    var property = field == null ? type.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance) : null;
                    if (field != null && !field.IsInitOnly) {
                        field.SetValue(result, Bind(pair.Value, field.FieldType));
                    } else if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0) {
                        property.SetValue(result, Bind(pair.Value, property.PropertyType));
                    }
                }
                return result;
            }
            if (node is System.Text.Json.Nodes.JsonArray array && type.IsArray) {
                var elementType = type.GetElementType();
                var result = Array.CreateInstance(elementType, array.Count);
                for (var i = 0; i < array.Count; i++) {
                    result.SetValue(Bind(array[i], elementType), i);
                }
                return result;
            }
            return Default(type);
        }

        private static object Default(Type type) {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
