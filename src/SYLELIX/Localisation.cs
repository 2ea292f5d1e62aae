/*
 * Holds the current language code, starting as "en", and tells subscribers when it changes. On
 * initialization it attaches LocalisedText to every Text under any Canvas, inactive children
 * included, then picks the language from the device's system language or from the "LANGUAGE"
 * PlayerPrefs value. Get translates a string through the shared LocalisationData and returns the
 * input unchanged when it has no entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace SYLELIX
{
    public class Localisation : SingletonMono<Localisation>
    {
        public System.Action OnLanguageChanged;

        [SerializeField] bool EnableLog = true;
        [SerializeField] bool AutoSetDeviceLanguage = true;

        string currentLanguage = "en";

        public static string CurrentLanguage
        {
            get { return Instance.currentLanguage; }
        }

        public static void SetLanguage(string code)
        {
            Instance.setLanguage(code);
        }

        public static string Get(string value)
        {
            var entry = Data.Get(value);
            if (entry != null)
            {
                // A missing translation falls back to the entry's English value.
                return entry.Get(CurrentLanguage);
            }
            
            return value;
        }

        public static void Reset()
        {
            Data.Entries.Clear();
            // Rebuilds the key lookup so it no longer holds the cleared entries.
            Data.CalibrateEntries();
        }

        public static void Log(string text)
        {
            if (Instance.EnableLog)
            {
                Debug.Log("[Localisation] " + text);
            }
        }

        #region Private
        public static LocalisationData Data
        {
            get { return SingletonSO<LocalisationData>.Instance; }
        }

        protected override void OnInitialize()
        {
            foreach (var o in GetTextFields())
            {
                InitReference(o);
            }

            if (AutoSetDeviceLanguage)
            {
                // If no language name matches the system language this passes null, which
                // setLanguage ignores, leaving "en".
                setLanguage(Data.SystemLanguageCode());
            }
            else
            {
                setLanguage(PlayerPrefs.GetString("LANGUAGE", "en"));
            }
        }

        void setLanguage(string code)
        {
            // A repeated, empty or unknown code does nothing, so handlers run only on a real
            // change; the accepted code is stored under the same PlayerPrefs key read at startup.
            if (currentLanguage != code && !string.IsNullOrEmpty(code) && Data.LanguageExists(code))
            {
                currentLanguage = code;
                PlayerPrefs.SetString("LANGUAGE", code);
                if (OnLanguageChanged != null)
                {
                    OnLanguageChanged();
                }

                Log("Language Changed: " + Data.LanguageName(code));
            }
        }

        void InitReference(Text text)
        {
            if (Application.isPlaying)
            {
                LocalisedText.Begin(text);
            }
        }

        List<Text> GetTextFields()
        {
            var list = new List<Text>();
            foreach (var p in FindObjectsOfType<Canvas>())
            {
                foreach (var t in p.GetComponentsInChildren<Text>(true))
                {
                    list.Add(t);
                }
            }
            return list;
        }
        #endregion
    }
}
