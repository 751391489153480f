// Stands in for MAUI Essentials' Android Preferences (SharedPreferences): key-value pairs of the app kept in a file
// of its private data, DATA/shared_prefs/NAME.json, NAME being the shared name or, by default,
// "PACKAGE.microsoft.maui.essentials.preferences" as on Android (DATA: see Essentials.DataFolder). The file is read
// at each call and written at each change, so it outlives the process, as the phone's does, and can be prepared
// before a start. Values are JSON: strings, numbers, booleans; DateTime and DateTimeOffset as MAUI stores them
// (DateTime.ToBinary, and the round-trip text). Setting null removes the key, as MAUI does. A value read as another
// type than it was stored gives the default value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.Storage;

namespace Stubs.Maui {
    internal sealed class FilePreferences : IPreferences {
        private static readonly object Lock = new object();

        public bool ContainsKey(string key, string sharedName = null) {
            lock (Lock) {
                return Load(sharedName).ContainsKey(key);
            }
        }

        public void Remove(string key, string sharedName = null) {
            lock (Lock) {
                var values = Load(sharedName);
                if (values.Remove(key)) {
                    Save(sharedName, values);
                }
            }
        }

        public void Clear(string sharedName = null) {
            lock (Lock) {
                Save(sharedName, new JsonObject());
            }
        }

        public void Set<T>(string key, T value, string sharedName = null) {
            lock (Lock) {
                var values = Load(sharedName);
                if (value == null) {
                    values.Remove(key);
                } else {
                    values[key] = ToNode(value);
                }
                Save(sharedName, values);
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null) {
            JsonNode node;
            lock (Lock) {
                if (!Load(sharedName).TryGetPropertyValue(key, out node) || node == null) {
                    return defaultValue;
                }
            }
            try {
                object value;
                if (typeof(T) == typeof(DateTime)) {
                    value = DateTime.FromBinary(node.GetValue<long>());
                } else if (typeof(T) == typeof(DateTimeOffset)) {
                    value = DateTimeOffset.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                } else {
                    value = node.Deserialize<T>();
                }
                return (T) value;
            } catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is InvalidCastException) {
                return defaultValue;
            }
        }

        private static JsonNode ToNode<T>(T value) {
            switch (value) {
                case DateTime dateTime:
                    return JsonValue.Create(dateTime.ToBinary());
                case DateTimeOffset dateTimeOffset:
                    return JsonValue.Create(dateTimeOffset.ToString("O", CultureInfo.InvariantCulture));
                default:
                    return JsonSerializer.SerializeToNode(value);
            }
        }

        private static string FileOf(string sharedName) {
            var name = string.IsNullOrEmpty(sharedName) ? Android.App.Application.Context.PackageName + ".microsoft.maui.essentials.preferences" : sharedName;
            return Path.Combine(Essentials.DataFolder, "shared_prefs", name + ".json");
        }

        private static JsonObject Load(string sharedName) {
            var file = FileOf(sharedName);
            if (!File.Exists(file)) {
                return new JsonObject();
            }
            try {
                return JsonNode.Parse(File.ReadAllText(file)) as JsonObject ?? new JsonObject();
            } catch (JsonException) {
                // A damaged file is started afresh, as Android does with an unreadable preferences file.
                return new JsonObject();
            }
        }

        private static void Save(string sharedName, JsonObject values) {
            var file = FileOf(sharedName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var temporary = file + ".tmp";
            File.WriteAllText(temporary, values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temporary, file, true);
        }
    }
}
