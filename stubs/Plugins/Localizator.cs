// Stand-in for the localization plug-in: no text tables, so a key is its own text; the language is kept in PlayerPrefs.
using System;
using UnityEngine;

public static class Localizator
{
    const string LanguageKey = "Language";

    public static string s(string key) { return key; }

    public static SystemLanguage GetLanguage()
    {
        SystemLanguage language;
        return PlayerPrefs.HasKey(LanguageKey) && Enum.TryParse(PlayerPrefs.GetString(LanguageKey), out language) ? language : SystemLanguage.English;
    }

    public static void SwitchLanguage(SystemLanguage language) { PlayerPrefs.SetString(LanguageKey, language.ToString()); }
}

public static class LocalizatorExtensions
{
    public static string s(this string key) { return Localizator.s(key); }
}
