/*
 * Resolves localized strings from one merged dictionary. Every LanguageSettings asset under
 * Resources is loaded for the current language and merged into that dictionary. Each lookup runs
 * Init first, which tries the device language and falls back to English if nothing loads. When no
 * asset yields entries, the dictionary stays null, Init reloads on every call, and lookups return
 * the key unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LanguageManager
{
    public static string SelectedLanguage
    {
        get
        {
            if (string.IsNullOrEmpty(_selectedLanguage))
            {
                // Defaults to the English enum name rather than the device language.
                _selectedLanguage = DefaultLanguage.ToString();
            }

            return _selectedLanguage;
        }
        set { _selectedLanguage = value; }
    }

    public static SystemLanguage DefaultLanguage
    {
        get { return SystemLanguage.English; }
    }
    public static SystemLanguage CurrentLanguage
    {
        get
        {
            Init();
            return currentSystemLanguage;
        }
    }

    private static SystemLanguage currentSystemLanguage = SystemLanguage.Unknown;
    private static string _selectedLanguage;

    private static List<LanguageSettings> _languageSettings;

    private static List<LanguageSettings> LanguageSettings
    {
        get
        {
            if (_languageSettings == null)
            {
                // An empty path loads every LanguageSettings asset under any Resources folder,
                // once, on first use.
                _languageSettings = Resources.LoadAll<LanguageSettings>(string.Empty).ToList();
            }

            return _languageSettings;
        }
    }

    private static Dictionary<string, string> _languageDictionary;

    public static void LoadLanguage()
    {
        var _dict = new Dictionary<string, string>();
        for (int i = 0; i < LanguageSettings.Count; i++)
        {
            LanguageSettings _setting = LanguageSettings[i];
            var d = _setting.LoadLanguageXML(currentSystemLanguage.ToString());
            if (d != null)
            {
                // GroupBy with First keeps the value from the earliest asset, so earlier assets
                // win on duplicate keys.
                _dict = (_dict == null ? d : _dict.Concat(d))
                    .GroupBy(kvp => kvp.Key)
                    .ToDictionary(g => g.Key, g => g.First().Value);
            }
        }

        if (_dict != null && _dict.Count > 0)
        {
            _languageDictionary = _dict;
        }
        else
        {
            // Setting null instead of an empty dictionary is what makes Init try the fallback
            // language.
            _languageDictionary = null;
        }
    }

    public static void SetLanguage(SystemLanguage language)
    {
        currentSystemLanguage = language;
        LoadLanguage();
    }

    public static void Init()
    {
        if (_languageDictionary == null)
        {
            SetLanguage(Application.systemLanguage);
        }

        if (_languageDictionary == null)
        {
            SetLanguage(DefaultLanguage);
        }
    }

    public static bool HasStringForKey(string p_key)
    {
        Init();
        if (string.IsNullOrEmpty(p_key))
        {
            return false;
        }

        if (_languageDictionary != null && _languageDictionary.ContainsKey(p_key))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the localized string associated with the given key in the active language data set.
    /// </summary>
    /// <param name="p_key">The key to retrieve the associated localized string for.</param>
    public static string GetStringForKey(string p_key)
    {
        Init();
        if (string.IsNullOrEmpty(p_key))
        {
            return string.Empty;
        }

        if (_languageDictionary == null)
        {
            return p_key;
        }

        if (_languageDictionary.ContainsKey(p_key))
        {
            return _languageDictionary[p_key];
        }

        // A missing key comes back as itself, so "title.level" shows verbatim when not translated.
        return p_key;
    }
}
