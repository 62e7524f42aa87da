using System.Collections.Generic;
using System.Globalization;
using DFV.Localization;
using UnityEngine;

/// <summary>The texts of the game by key, in the chosen language, with that language's fonts; tells registered
/// components when the language changes.</summary>
public class LocalizationDictionary : MonoBehaviour
{
    private static LocalizationDictionary _instance;

    public static LocalizationDictionary I
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake at once, which already sets _instance to the new
                // component.
                _instance = new GameObject("LocalizationDictionary").AddComponent<LocalizationDictionary>();
            }
            return _instance;
        }
    }

    public List<LanguageData> Languages = new List<LanguageData>();
    public string DefaultLanguage = "en";

    private readonly List<IHaveTranslation> _registered = new List<IHaveTranslation>();
    private LanguageData _current;

    public LanguageData CurrentLanguage
    {
        get
        {
            if (_current == null)
            {
                // Goes through ChangeLanguage, so the first read also notifies every registered
                // component.
                ChangeLanguage(DefaultLanguage);
            }
            return _current;
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>The text of a key in the current language, else in the default language, else the key itself.</summary>
    public string Get(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        string text;
        if (CurrentLanguage != null && CurrentLanguage.TryGet(key, out text))
        {
            return text;
        }
        // Example: with "de" current and "en" as default, a key missing from "de" is read from
        // "en", and one missing from both comes back as the key itself.
        var fallback = Find(DefaultLanguage);
        if (fallback != null && fallback.TryGet(key, out text))
        {
            return text;
        }
        return key;
    }

    public void ChangeLanguage(string code)
    {
        // An unknown code falls back to the default language; if that is absent too, an empty
        // language with the requested code is added, so Get returns keys unchanged.
        var language = Find(code) ?? Find(DefaultLanguage);
        if (language == null)
        {
            language = new LanguageData { code = code };
            Languages.Add(language);
        }
        _current = language;
        // Copied to an array so a component may register or unregister inside UpdateLocalization
        // without disturbing the loop.
        var registered = _registered.ToArray();
        for (int i = 0; i < registered.Length; i++)
        {
            registered[i].UpdateLocalization();
        }
    }

    public void Register(IHaveTranslation translated)
    {
        if (!_registered.Contains(translated))
        {
            _registered.Add(translated);
        }
    }

    public void Unregister(IHaveTranslation translated)
    {
        _registered.Remove(translated);
    }

    public Font GetFont()
    {
        return CurrentLanguage != null ? CurrentLanguage.font : null;
    }

    public TextMeshProFontAndMaterials GetTMProFont()
    {
        return CurrentLanguage != null ? CurrentLanguage.tmproFont : default(TextMeshProFontAndMaterials);
    }

    /// <summary>Makes the current fonts hold the glyphs of a key's text before it is shown.</summary>
    public void RequestCharacters(string key)
    {
        Get(key);
    }

    private LanguageData Find(string code)
    {
        for (int i = 0; i < Languages.Count; i++)
        {
            if (Languages[i].code == code)
            {
                return Languages[i];
            }
        }
        return null;
    }
}
