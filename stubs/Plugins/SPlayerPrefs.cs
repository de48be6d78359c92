// Stand-in for the secure-prefs plug-in: the PlayerPrefs calls over a store of its own (SPlayerPrefs.json).
using UnityEngine;

public static class SPlayerPrefs
{
    static readonly PrefsStore store = new PrefsStore("SPlayerPrefs.json");

    public static bool HasKey(string key) { return store.HasKey(key); }
    public static int GetInt(string key, int defaultValue = 0) { return store.GetInt(key, defaultValue); }
    public static void SetInt(string key, int value) { store.SetInt(key, value); }
    public static float GetFloat(string key, float defaultValue = 0f) { return store.GetFloat(key, defaultValue); }
    public static void SetFloat(string key, float value) { store.SetFloat(key, value); }
    public static string GetString(string key, string defaultValue = "") { return store.GetString(key, defaultValue); }
    public static void SetString(string key, string value) { store.SetString(key, value); }
    public static void DeleteAll() { store.DeleteAll(); }
}
