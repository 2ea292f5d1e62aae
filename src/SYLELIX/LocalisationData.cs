/*
 * Stores the language list and the translation entries as a singleton asset. Initialization logs
 * blank and duplicate keys, loads language codes from the "LanguageCodes" CSV resource the first
 * time, and rebuilds both lookup dictionaries. Texts are matched through a normalized key, and
 * AddSplit breaks a displayed string into pieces, claiming existing entries before passing the
 * rest to Add. GenerateTranslations asks TranslationProcessor for each missing language and stores
 * results through a callback, while LocalisationEntry keeps one value per language code with "en"
 * as the default.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace SYLELIX
{
    public class LocalisationData : SingletonSO<LocalisationData>
    {
        [SerializeField] bool m_GenerateNewEntries = true;

        /// <summary>
        /// Always false, so Add only returns an existing entry and LocalisedText never rebuilds its
        /// entry list when its text changes.
        /// </summary>
        public bool GenerateNewEntries
        {
            get { return false; }
        }

        [SerializeField, HideInInspector] bool m_LanguagesInitialized;
        public List<LanguageEntry> Languages = new List<LanguageEntry>();
        Dictionary<string, LanguageEntry> LanguageDictionary = new Dictionary<string, LanguageEntry>();
        
        public List<LocalisationEntry> Entries = new List<LocalisationEntry>(); // Entries are sorted alphabetically.
        Dictionary<string, LocalisationEntry> EntryDictionary = new Dictionary<string, LocalisationEntry>();

        protected override void OnInitialize()
        {
            CheckBlanks();
            CheckDuplicates();
            InitializeLanguages();
            CalibrateEntries();
        }

        #region Languages
        void InitializeLanguages()
        {
            // The flag is serialized, so the CSV is read only on the first initialization; later
            // runs reuse the stored Languages list.
            if (!m_LanguagesInitialized)
            {
                m_LanguagesInitialized = true;
                var text = Resources.Load<TextAsset>("LanguageCodes").text;
                var dicts = CSV.Read(text);
                Languages.Clear();
                foreach (var p in dicts)
                {
                    var code = p["Code"];
                    var name = p["Name"];
                    Languages.Add(new LanguageEntry()
                    {
                        Code = code,
                        Name = name
                    });
                }
            }

            // The dictionary is rebuilt on every initialization; a repeated code keeps its last
            // entry.
            LanguageDictionary.Clear();
            foreach (var p in Languages)
            {
                LanguageDictionary[p.Code] = p;
            }
        }

        public bool LanguageExists(string code)
        {
            return LanguageDictionary.ContainsKey(code);
        }

        public string LanguageName(string code)
        {
            if (LanguageDictionary.ContainsKey(code))
            {
                return LanguageDictionary[code].Name;
            }
            return null;
        }

        public string SystemLanguageCode()
        {
            // Compares the enum name, such as "French" for SystemLanguage.French, with each
            // language Name regardless of case; returns null when none match.
            var systemName = Application.systemLanguage.ToString();
            foreach (var p in Languages)
            {
                if (p.Name.ToLower() == systemName.ToLower())
                {
                    return p.Code;
                }
            }
            return null;
        }
        #endregion

        #region Translation
        public void GenerateTranslations(params string[] languageCodes)
        {
            if (languageCodes.Length == 0)
            {
                languageCodes = Languages.Select(o => o.Code).ToArray();
            }

            foreach (var entry in Entries)
            {
                var shadow = entry;
                var english = entry.DefaultValue;
                foreach (var code in languageCodes)
                {
                    if (code == "en") { continue; }
                    // HasLanguage also returns false once the English text differs from
                    // m_LastTranslatedValue, so edited source text is requested again for every
                    // language.
                    if (!entry.HasLanguage(code))
                    {
                        TranslationProcessor.Process(code, english, (result) =>
                        {
                            shadow.Set(code, result);
                        });
                    }
                }
                // Marks the English text these requests were made from, which HasLanguage compares
                // against on later runs.
                entry.m_LastTranslatedValue = english;
            }
            Save();
        }
        #endregion

        #region Entry
        public LocalisationEntry Get(string text)
        {
            var key = GetKey(text);
            if (EntryDictionary.ContainsKey(key))
            {
                return EntryDictionary[key];
            }
            return null;
        }

        public LocalisationEntry Add(string text)
        {
            if (!GenerateNewEntries) { return Get(text); }

            var key = GetKey(text);
            // Keys of zero or one character, such as from "A" or "42", are not stored.
            if (key.Length <= 1) { return null; }

            if (!EntryDictionary.ContainsKey(key))
            {
                var entry = new LocalisationEntry()
                {
                    Key = key
                };
                Entries.Add(entry);
                CalibrateEntries();
                Localisation.Log("Added Entry: " + entry);
            }

            if (EntryDictionary.ContainsKey(key))
            {
                var entry = EntryDictionary[key];
                // The English value is overwritten with the latest text for this key, and Save is
                // called only when it changed.
                if (entry.SetDefaultValue(text))
                {
                    Save();
                }
                return EntryDictionary[key];
            }
            return null;
        }

        public List<LocalisationEntry> AddSplit(string text) // Add several overlapping entries, return list.
        {
            var split = GetSplit(text);

            var list = new List<LocalisationEntry>();
            // Longest English values are tried first, so a phrase like "Start Game" is claimed
            // before "Start" can split it.
            foreach (var entry in Entries.Where(e => !string.IsNullOrEmpty(e.DefaultValue)).OrderByDescending(e => e.DefaultValue.Length))
            {
                var match = Regex.Match(split, Regex.Escape(entry.DefaultValue), RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    var indexBefore = match.Index - 1;
                    var indexAfter = match.Index + match.Length;
                    // A match counts only when bounded by the string's ends, spaces, newlines or
                    // '|' separators; a hit inside a longer word is skipped.
                    if ((indexBefore >= 0 && Regex.IsMatch(split[indexBefore] + "", @"[^ |\n]")) ||
                        (indexAfter < split.Length && Regex.IsMatch(split[indexAfter] + "", @"[^ |\n]")))
                    {
                        continue;
                    }
                    list.Add(entry);
                    // Every occurrence of the matched text becomes a separator so it is not looked
                    // up again below.
                    split = split.Replace(match.Value, "|").Trim();
                }
            }
            if (!string.IsNullOrEmpty(split))
            {
                // Worked: "Score: 10 points" with no matching entries becomes "Score| | points"
                // and splits into "Score", " " and " points", each trimmed before Add.
                foreach (var p in split.Split('|'))
                {
                    var entry = Add(p.Trim());
                    if (entry != null)
                    {
                        list.Add(entry);
                    }
                }
            }
            return list;
        }
        
        /// <summary>
        /// Tags such as "&lt;b&gt;" and their surrounding spaces collapse to one space, and each
        /// run of characters other than letters, spaces and newlines becomes '|'.
        /// </summary>
        string GetSplit(string value)
        {
            var text = value;
            text = Regex.Replace(text, @" *\<.*?\> *", " ");
            text = Regex.Replace(text, @"[^a-zA-Z \n]+", "|");
            text = text.Trim();
            return text;
        }

        /// <summary>
        /// Worked: "Hello, &lt;b&gt;World&lt;/b&gt;!" becomes "Hello, World !", then "Hello  World"
        /// after punctuation and trimming, then "HELLO__WORLD"; keys are cut to 15 characters, so
        /// texts sharing a normalized 15-character prefix map to one entry.
        /// </summary>
        string GetKey(string value)
        {
            var text = value;
            text = Regex.Replace(text, @" *\<.*?\> *", " ");
            text = Regex.Replace(text, @"[^a-zA-Z ]+", " ");
            text = text.Trim();
            text = Regex.Replace(text, @" ", "_");
            text = text.ToUpper();

            if (text.Length > 15)
            {
                text = text.Substring(0, 15);
            }
            return text;
        }

        internal void CalibrateEntries()
        {
            // OrderBy is stable, so among equal keys the one later in the list wins in the
            // dictionary.
            Entries = Entries.OrderBy(o=> o.Key).ToList();

            EntryDictionary.Clear();
            foreach (var p in Entries)
            {
                EntryDictionary[p.Key] = p;
            }
        }

        void CheckBlanks()
        {
            foreach (var p in Entries)
            {
                if (string.IsNullOrEmpty(p.Key))
                {
                    Localisation.Log(string.Format("Blank Detected: {0}", p));
                }
            }
        }

        /// <summary>
        /// Only logs and removes nothing; each duplicated entry is logged once per other entry
        /// sharing its key.
        /// </summary>
        void CheckDuplicates()
        {
            foreach (var p in Entries)
            {
                foreach (var q in Entries)
                {
                    if (p != q && p.Key == q.Key)
                    {
                        Localisation.Log(string.Format("Duplicate Detected: {0}", p));
                    }
                }
            }
        }
        #endregion
    }

    #region Data Structures
    [Serializable]
    public class LocalisationEntry
    {
        public string Key;
        public List<LocalisationPair> Values = new List<LocalisationPair>();

        [HideInInspector] public string m_LastTranslatedValue;

        public string DefaultValue
        {
            get
            {
                if (Values.Count == 0) { return null; }
                return Get("en");
            }
        }

        public bool SetDefaultValue(string value)
        {
            if (value != DefaultValue)
            {
                Set("en", value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Updates the pair for the code in place, or appends one if absent, so each code appears
        /// at most once when added through here.
        /// </summary>
        public void Set(string code, string value)
        {
            foreach (var p in Values)
            {
                if (p.LanguageCode == code)
                {
                    p.Value = value;
                    return;
                }
            }
            Values.Add(new LocalisationPair()
            {
                LanguageCode = code,
                Value = value
            });
        }

        public string Get(string code)
        {
            foreach (var p in Values)
            {
                if (p.LanguageCode == code)
                {
                    return p.Value;
                }
            }
            // A missing language falls back to the English value; a missing "en" returns null
            // rather than reading DefaultValue, which would call back into Get("en").
            return code == "en" ? null : DefaultValue;
        }

        public bool HasLanguage(string code)
        {
            if (m_LastTranslatedValue != DefaultValue) { return false; }

            foreach (var p in Values)
            {
                if (p.LanguageCode == code) { return true; }
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format(Key);
        }
    }

    [Serializable]
    public class LocalisationPair
    {
        public string LanguageCode;
        public string Value;
    }

    [Serializable]
    public class LanguageEntry
    {
        public string Name;
        public string Code;
    }
    #endregion
}
