/*
 * Stand-in for the Unity engine's PlayerPrefs: int, float and string values kept in memory and
 * written by Save() to PlayerPrefs.json under Application.persistentDataPath, from where the next
 * run reads them back.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        /// <summary>
        /// Values live in a JSON file in the persistent data folder, whereas Unity keeps
        /// PlayerPrefs in platform storage such as the Windows registry or a macOS plist.
        /// </summary>
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath));
                        foreach (var pair in saved.ints) s_Values[pair.Key] = pair.Value;
                        foreach (var pair in saved.floats) s_Values[pair.Key] = pair.Value;
                        foreach (var pair in saved.strings) s_Values[pair.Key] = pair.Value;
                    }
                }
                return s_Values;
            }
        }

        class Saved
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        /// <summary>Forgets what is in memory, so the next read sees only what was saved (as a new run would).</summary>
        internal static void Reload()
        {
            s_Values = null;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        /// <summary>
        /// No default can be passed here, so a missing or non-float key always gives 0, whereas
        /// Unity's GetFloat takes an optional default value.
        /// </summary>
        public static float GetFloat(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : 0f;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteAll() { Values.Clear(); }

        /// <summary>
        /// Nothing reaches the file except through this call, whereas Unity also writes its prefs
        /// to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            var saved = new Saved();
            foreach (var pair in Values)
            {
                if (pair.Value is int) saved.ints[pair.Key] = (int)pair.Value;
                else if (pair.Value is float) saved.floats[pair.Key] = (float)pair.Value;
                else saved.strings[pair.Key] = (string)pair.Value;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
        }
    }
}
