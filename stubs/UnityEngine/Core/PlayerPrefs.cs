// Stand-in for the Unity engine's PlayerPrefs: kept in memory, read lazily from and saved to a JSON file in GAME_DATA_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        static readonly PrefsStore store = new PrefsStore("PlayerPrefs.json");

        public static bool HasKey(string key) { return store.HasKey(key); }
        public static int GetInt(string key) { return store.GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return store.GetInt(key, defaultValue); }
        public static void SetInt(string key, int value) { store.SetInt(key, value); }
        public static float GetFloat(string key, float defaultValue = 0f) { return store.GetFloat(key, defaultValue); }
        public static void SetFloat(string key, float value) { store.SetFloat(key, value); }
        public static string GetString(string key) { return store.GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return store.GetString(key, defaultValue); }
        public static void SetString(string key, string value) { store.SetString(key, value); }
        public static void DeleteKey(string key) { store.DeleteKey(key); }
        public static void DeleteAll() { store.DeleteAll(); }
        public static void Save() { store.Save(); }
    }

    // One prefs file: ints, floats and strings by key; a value of another type reads as the default, as in the engine.
    internal class PrefsStore
    {
        static readonly List<PrefsStore> stores = new List<PrefsStore>();
        readonly string fileName;
        Dictionary<string, object> data;

        public PrefsStore(string fileName)
        {
            this.fileName = fileName;
            lock (stores) stores.Add(this);
        }

        static string Dir { get { return Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(AppContext.BaseDirectory, "GameData"); } }

        Dictionary<string, object> D
        {
            get
            {
                // The file is read only on first use, or again after ReloadAll, which drops
                // changes not yet saved; Unity reads its own platform store instead.
                if (data != null) return data;
                data = new Dictionary<string, object>();
                string file = Path.Combine(Dir, fileName);
                if (File.Exists(file))
                    foreach (JProperty p in JObject.Parse(File.ReadAllText(file)).Properties())
                        data[p.Name] = p.Value.Type == JTokenType.Integer ? (object)(int)p.Value
                            : p.Value.Type == JTokenType.Float ? (object)(float)p.Value : (string)p.Value;
                return data;
            }
        }

        public bool HasKey(string key) { return D.ContainsKey(key); }
        public int GetInt(string key, int defaultValue = 0) { return D.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public void SetInt(string key, int value) { D[key] = value; }
        public float GetFloat(string key, float defaultValue = 0f) { return D.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public void SetFloat(string key, float value) { D[key] = value; }
        public string GetString(string key, string defaultValue = "") { return D.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public void SetString(string key, string value) { D[key] = value ?? ""; }
        public void DeleteKey(string key) { D.Remove(key); }
        public void DeleteAll() { D.Clear(); }

        public void Save()
        {
            var j = new JObject();
            foreach (KeyValuePair<string, object> kv in D) j[kv.Key] = JToken.FromObject(kv.Value);
            Directory.CreateDirectory(Dir);
            // Writes only when Save is called, not on each change, and the whole store replaces
            // the file.
            File.WriteAllText(Path.Combine(Dir, fileName), j.ToString());
        }

        public static void ReloadAll() { lock (stores) foreach (PrefsStore s in stores) s.data = null; }
        public static void SaveAll() { lock (stores) foreach (PrefsStore s in stores) if (s.data != null) s.Save(); }
    }
}
