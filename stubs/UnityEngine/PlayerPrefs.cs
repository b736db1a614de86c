// Stand-in for Unity's PlayerPrefs: a key/value store kept in <Application.persistentDataPath>/playerprefs.json, written on each change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, JValue> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        internal static void ResetCache() { lock (gate) values = null; }

        static Dictionary<string, JValue> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, JValue>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                            if (p.Value is JValue v) values[p.Name] = v;
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: can't read " + FilePath + ": " + e.Message); }
                return values;
            }
        }

        static void Set(string key, JValue value)
        {
            lock (gate) { Values[key] = value; Write(); }
        }

        static JValue Get(string key)
        {
            lock (gate) return Values.TryGetValue(key, out var v) ? v : null;
        }

        static void Write()
        {
            var o = new JObject();
            foreach (var p in Values) o[p.Key] = p.Value;
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, o.ToString(Formatting.Indented));
            File.Move(tmp, FilePath, true);
        }

        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue(value));
        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            var v = Get(key);
            return v != null && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue)
        {
            var v = Get(key);
            return v != null && v.Type == JTokenType.Float ? v.Value<float>() : defaultValue;
        }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            var v = Get(key);
            return v != null && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        }

        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Values.Remove(key)) Write(); } }
        public static void Save() { lock (gate) Write(); }
    }
}
