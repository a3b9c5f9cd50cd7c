// Stand-in for Unity's PlayerPrefs: key/value pairs kept in a JSON file under persistentDataPath, written on each change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object s_lock = new object();
        static Dictionary<string, JToken> s_data;
        static string s_file;
        static Dictionary<string, JToken> Data
        {
            get
            {
                // The file path is rebuilt on each access, so a changed persistentDataPath
                // switches to another store; Unity keeps these values in platform storage such as
                // the Windows registry or a macOS plist, not in a file under persistentDataPath.
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_data == null || s_file != file)
                {
                    s_file = file;
                    s_data = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(file)) ?? new Dictionary<string, JToken>() : new Dictionary<string, JToken>();
                }
                return s_data;
            }
        }
        internal static void Reset() { lock (s_lock) s_data = null; }
        static void Set(string key, JToken v) { lock (s_lock) { Data[key ?? ""] = v; Save(); } } // a null key is the empty key, as the engine marshals it
        static T Get<T>(string key, T def, JTokenType type) { lock (s_lock) return Data.TryGetValue(key, out var v) && v.Type == type ? v.ToObject<T>() : def; }

        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static void SetFloat(string key, float value) => Set(key, new JValue(value));
        public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue, JTokenType.Integer);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue, JTokenType.Float);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue, JTokenType.String);
        public static bool HasKey(string key) { lock (s_lock) return Data.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_lock) { if (Data.Remove(key ?? "")) Save(); } }
        public static void Save() { lock (s_lock) File.WriteAllText(s_file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Data, Formatting.Indented)); }
    }
}
