/*
 * Holds one language's texts as a serializable list of key/text pairs, with a lazily built
 * dictionary over it for lookups and a lazily created culture for its code. Set edits the list and
 * drops the dictionary, and TryGet rebuilds it on its next call.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace DFV.Localization
{
    /// <summary>One language: its texts by key, its culture (number formats) and fonts.</summary>
    [System.Serializable]
    public class LanguageData
    {
        public string code = "en";
        public List<Entry> entries = new List<Entry>();
        public Font font;
        public TextMeshProFontAndMaterials tmproFont;

        private Dictionary<string, string> _lookup;
        private CultureInfo _culture;

        public CultureInfo cultureInfo
        {
            get
            {
                // An unknown code such as "xx" falls back to the invariant culture; either result
                // is cached.
                if (_culture == null)
                {
                    try { _culture = new CultureInfo(code); }
                    catch (CultureNotFoundException) { _culture = CultureInfo.InvariantCulture; }
                }
                return _culture;
            }
        }

        public bool TryGet(string key, out string text)
        {
            // The count check also catches entries added to the list directly rather than through
            // Set; with duplicate keys the later entry's text wins.
            if (_lookup == null || _lookup.Count != entries.Count)
            {
                _lookup = new Dictionary<string, string>();
                for (int i = 0; i < entries.Count; i++)
                {
                    _lookup[entries[i].key] = entries[i].text;
                }
            }
            return _lookup.TryGetValue(key, out text);
        }

        public void Set(string key, string text)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].key == key)
                {
                    entries[i].text = text;
                    // Dropped because an edited text leaves the count unchanged, so TryGet would
                    // keep serving the old dictionary.
                    _lookup = null;
                    return;
                }
            }
            entries.Add(new Entry { key = key, text = text });
            _lookup = null;
        }

        [System.Serializable]
        public class Entry
        {
            public string key;
            public string text;
        }
    }
}
