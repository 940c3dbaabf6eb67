/*
 * Stand-in for Unity's Input (the input device): virtual axes and buttons by name, keys, mouse
 * buttons and joystick names, all set by the host. A press lasts one frame and sets anyKeyDown.
 * Also PlayerPrefs (in memory, written to the file named by the UNITY_PLAYERPREFS environment
 * variable on Save and on quit, read at first use) and JsonUtility (fields only).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only four keys exist, numbered from 0 in declaration order. In Unity, Escape is 27, Space is
    /// 32 and P is 112, so stored or serialized key numbers do not carry over.
    /// </summary>
    public enum KeyCode { None, Escape, P, Space }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseDown = new HashSet<int>();
        static string[] joysticks = new string[0];

        /// <summary>Host: sets a virtual axis, kept until changed.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }
        /// <summary>Host: presses a virtual button for one frame.</summary>
        public static void PressButton(string name) { down.Add(name); }
        /// <summary>Host: holds or releases a virtual button.</summary>
        public static void HoldButton(string name, bool isHeld) { if (isHeld) held.Add(name); else held.Remove(name); }
        /// <summary>Host: presses a key for one frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }
        /// <summary>Host: presses a mouse button for one frame.</summary>
        public static void PressMouseButton(int button) { mouseDown.Add(button); }
        /// <summary>Host: the names of the plugged joysticks ("" for an unplugged one).</summary>
        public static void SetJoystickNames(params string[] names) { joysticks = names; }

        /// <summary>
        /// The value the host set comes back at once, with no sensitivity or gravity smoothing. An
        /// unknown axis gives 0 here, where Unity throws an ArgumentException for an axis that is
        /// not set up.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetButton(string buttonName) { return held.Contains(buttonName) || down.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
        public static string[] GetJoystickNames() { return joysticks; }
        public static bool anyKeyDown { get { return down.Count > 0 || keysDown.Count > 0 || mouseDown.Count > 0; } }

        internal static void EndFrame() { down.Clear(); keysDown.Clear(); mouseDown.Clear(); }
        internal static void Reset() { EndFrame(); axes.Clear(); held.Clear(); joysticks = new string[0]; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        /// <summary>The file the prefs are kept in, from the UNITY_PLAYERPREFS environment variable (none: memory only).</summary>
        static string FilePath { get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null) return values;
                string path = FilePath;
                values = !string.IsNullOrEmpty(path) && File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                    : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            string path = FilePath;
            if (!string.IsNullOrEmpty(path) && values != null) File.WriteAllText(path, JsonSerializer.Serialize(values));
        }

        /// <summary>Forgets what is in memory; the next use reads the file again.</summary>
        internal static void Reset() { values = null; }
    }

    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t)
        {
            // GetFields does not return private [SerializeField] fields declared on a base class,
            // and readonly fields are included. Unity's JsonUtility writes the former and skips
            // the latter.
            return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized);
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint })) Write(w, obj);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case IConvertible c when value.GetType().IsPrimitive: w.WriteNumberValue(c.ToDecimal(CultureInfo.InvariantCulture)); return;
                // Any list or array becomes a JSON array, even at the top level or inside another
                // list. Unity's JsonUtility supports neither a top-level array nor nested lists.
                case IList list:
                    w.WriteStartArray();
                    foreach (object item in list) Write(w, item);
                    w.WriteEndArray();
                    return;
            }
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(value.GetType()))
            {
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(value));
            }
            w.WriteEndObject();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            return Read(doc.RootElement, type);
        }

        static object Read(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(x => Read(x, item)).ToList();
                if (t.IsArray)
                {
                    Array array = Array.CreateInstance(item, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object x in items) list.Add(x);
                return list;
            }
            object obj = Activator.CreateInstance(t);
            if (!t.IsValueType) Engine.ApplySerializedDefaults(obj);
            foreach (FieldInfo f in Fields(t))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, Read(v, f.FieldType));
            return obj;
        }
    }
}
