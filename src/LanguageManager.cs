using System.Collections.Generic;
using UnityEngine;

// Offers the languages in languageList (defaultLanguage first) and answers localized text for the
// active one. A key with no text anywhere is shown as the key itself.
public class LanguageManager : MonoBehaviour
{
    public static LanguageManager instance;

    public LanguageData defaultLanguage = new LanguageData();
    public LanguageData activeLanguage;
    public List<LanguageData> languageList = new List<LanguageData>();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Set before any settings load: OptionsManager saves activeLanguage.languageID unguarded.
        LoadLanguages();
        activeLanguage = defaultLanguage;
    }

    // Rebuilds the offered list: the default first, then each other language once.
    public void LoadLanguages()
    {
        List<LanguageData> languages = new List<LanguageData>();
        if (defaultLanguage != null)
        {
            languages.Add(defaultLanguage);
        }
        foreach (LanguageData language in languageList)
        {
            if (language != null && !languages.Contains(language))
            {
                languages.Add(language);
            }
        }
        languageList = languages;
    }

    // Unknown or missing ids fall back to the default language.
    public void LoadLanguage(string languageID)
    {
        activeLanguage = languageList.Find(obj => obj.languageID == languageID);
        if (activeLanguage == null)
        {
            activeLanguage = defaultLanguage;
        }
    }

    public static void SetLanguage(LanguageData languageData)
    {
        instance.activeLanguage = languageData ?? instance.defaultLanguage;
    }

    public static string GetLocalization(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        if (instance == null)
        {
            return key;
        }

        string text;
        if (instance.activeLanguage != null && instance.activeLanguage.TryGetText(key, out text))
        {
            return text;
        }
        if (instance.defaultLanguage != null && instance.defaultLanguage.TryGetText(key, out text))
        {
            return text;
        }
        return key;
    }
}
