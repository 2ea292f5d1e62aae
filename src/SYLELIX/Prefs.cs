/*
 * Holds typed key/value settings in memory and writes them as one JSON file under the persistent
 * data path, with each value optionally encrypted. A dictionary serves lookups, while the entries
 * list mirrors it for the Inspector; set, delete and Reset keep both in step. Saving turns each
 * entry into a PrefData record of key, type name and value text, and loading reverses this once
 * per run. When writes happen depends on saveType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SYLELIX
{
    [Serializable]
    public class Prefs : SingletonMono<Prefs>
    {
        /// <summary>
        /// SaveOnSet rewrites the whole file after every Set. SaveOnQuit writes on quit and
        /// whenever the app loses focus. Manual writes only through Save or Reset.
        /// </summary>
        public enum SaveType
        {
            SaveOnSet,
            SaveOnQuit,
            Manual
        }

        [Serializable]
        private class PrefEntry
        {
            public string key;

            public Type type;

            private object m_valueRaw;

            [SerializeField]
            private string m_value;

            public object value
            {
                get { return m_valueRaw; }
                set
                {
                    m_valueRaw = value;
                    m_value = Convert.ToString(value); // used for debugging
                }
            }
        }

        [Serializable]
        private class PrefData
        {
            public string key;
            public string type;
            public string value;
        }

        [SerializeField]
        private SaveType saveType;

        [SerializeField]
        private bool m_enableLog = true;

        [SerializeField]
        private bool m_enableEncryption;

        [SerializeField]
        private List<PrefEntry> entries = new List<PrefEntry>();

        [SerializeField]
        private string m_path;

        public static string Path
        {
            get { return Application.persistentDataPath + "/profile.dat"; }
        }

        /// <summary>
        /// CalibratePath runs first so m_path already shows the file location, and the Inspector's
        /// encryption flag is passed on to Load.
        /// </summary>
        protected override void OnInitialize()
        {
            Persist();

            CalibratePath();
            Load(m_enableEncryption);
        }

        /// <summary>
        /// These are static, so loading happens at most once per run. EnableEncryption is the flag
        /// that both GetSaveData and LoadSaveData read.
        /// </summary>
        private static bool Loaded;
        private static bool EnableEncryption;

        public static void Load(bool encrypted)
        {
            if (Loaded)
                return;
            Loaded = true;
            EnableEncryption = encrypted;
            Instance.m_enableEncryption = encrypted;

            Instance.load();
        }

        // populate dictionary
        private Dictionary<string, PrefEntry> dictionary = new Dictionary<string, PrefEntry>();

        private void OnDrawGizmos()
        {
            if (!Application.isPlaying)
                CalibratePath();
        }

        private void CalibratePath()
        {
            m_path = Path;
        }

        public static void Set<T>(string key, T value)
        {
            Instance.set(key, value);
        }

        public static T Get<T>(string key)
        {
            return Instance.get<T>(key);
        }

        /// <summary>
        /// Each key is stored as its ToString text and each value as JsonUtility JSON (or as its
        /// text, as Set keeps it), and the whole map is kept as one string entry.
        /// </summary>
        public static void SetDictionary<T, K>(string key, Dictionary<T, K> dict)
        {
            Instance.set(key, JsonUtilityArrays.ToJson(dict.ToDictionary(o => o.Key.ToString(),
                o => IsParsedAsJson(typeof(K)) ? JsonUtility.ToJson(o.Value) : Convert.ToString(o.Value))));
        }

        /// <summary>
        /// A missing key or an empty stored string yields a new empty dictionary rather than null.
        /// </summary>
        public static Dictionary<T, K> GetDictionary<T, K>(string key, Dictionary<T, K> overwrite = null)
        {
            var json = Instance.get<string>(key);
            if (!string.IsNullOrEmpty(json))
            {
                return JsonUtilityArrays.FromJson<T, K>(json, overwrite);
            }

            return new Dictionary<T, K>();
        }

        public static void SetList<T>(string key, List<T> list)
        {
            Instance.set(key, JsonUtilityArrays.ToJson(list));
        }

        public static List<T> GetList<T>(string key, List<T> overwrite = null)
        {
            var json = Instance.get<string>(key);
            if (!string.IsNullOrEmpty(json))
            {
                return JsonUtilityArrays.FromJson(json, overwrite);
            }

            return new List<T>();
        }

        public static void Delete(string key)
        {
            Instance.delete(key);
        }

        public static bool HasKey(string key)
        {
            return Instance.dictionary.ContainsKey(key.ToString());
        }

        public static void Save()
        {
            Instance.save();
        }

        /// <summary>
        /// Writes the emptied list to disk straight away whatever saveType is, so the file is
        /// cleared as well.
        /// </summary>
        public static void Reset()
        {
            Instance.dictionary.Clear();
            Instance.entries.Clear();
            Save();
        }

        private void delete(string key)
        {
            if (dictionary.ContainsKey(key))
            {
                var entry = dictionary[key];
                dictionary.Remove(key);
                entries.Remove(entry);
            }
        }

        /// <summary>
        /// The stored object is cast straight to T, so a value type must be read as the exact type
        /// it was stored as: a key set as int and read with Get&lt;float&gt; throws
        /// InvalidCastException. A missing key returns default(T), such as 0, false or null.
        /// </summary>
        private T get<T>(string key)
        {
            if (dictionary.ContainsKey(key))
                return (T)dictionary[key].value;
            return default(T);
        }

        /// <summary>
        /// The entry's recorded type becomes the T of the latest call, so setting an existing key
        /// with another type changes how it is saved.
        /// </summary>
        private void set<T>(string key, T value)
        {
            if (!dictionary.ContainsKey(key))
            {
                var entry = new PrefEntry
                {
                    key = key
                };
                entries.Add(entry);
                dictionary[key] = entry;
            }

            dictionary[key].type = typeof(T);
            dictionary[key].value = value;

            if (m_enableLog) Debug.Log(string.Format("Set: {0} {1}", key, value));
            if (saveType == SaveType.SaveOnSet)
            {
                save();
            }
        }

        private void OnApplicationQuit()
        {
            if (saveType == SaveType.SaveOnQuit)
            {
                save();
            }
        }

        /// <summary>
        /// Under SaveOnQuit, losing focus also triggers a write, so data is saved when the app goes
        /// to the background.
        /// </summary>
        private void OnApplicationFocus(bool didFocus)
        {
            if (!didFocus && saveType == SaveType.SaveOnQuit)
            {
                save();
            }
        }

        /// <summary>
        /// Serializes every entry and overwrites the whole file each time; any exception is caught
        /// and discarded.
        /// </summary>
        private void save()
        {
            try
            {
                // save
                var save_data_list = GetSaveData();
                string json = JsonUtilityArrays.ToJson(save_data_list);

                // write to disk
                System.IO.File.WriteAllText(Path, json);
            }
            catch { }
        }

        /// <summary>
        /// Does nothing when the file is absent, so the first run starts empty. Read or parse
        /// errors are caught and leave the dictionary as it was.
        /// </summary>
        private void load()
        {
            try
            {
                if (System.IO.File.Exists(Path))
                {
                    // read from disk
                    string json = System.IO.File.ReadAllText(Path);
                    var save_data_list = JsonUtilityArrays.FromJson<PrefData>(json, null);
                    LoadSaveData(save_data_list);
                }
            }
            catch { }
        }

        /// <summary>
        /// Primitives, enums, decimals and strings are stored as plain text through ToString and
        /// Util.Parse, for example an int 5 as "5". Every other type goes through JsonUtility.
        /// </summary>
        internal static bool IsParsedAsJson(Type type)
        {
            return !(type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(string));
        }

        // convert entries to save format
        private List<PrefData> GetSaveData()
        {
            var list = new List<PrefData>();

            foreach (var pair in entries)
            {
                if (string.IsNullOrEmpty(pair.key) ||
                    pair.value == null ||
                    pair.type == null)
                    continue;

                string serializedValue = null;

                try
                {
                    serializedValue = IsParsedAsJson(pair.type) ? JsonUtility.ToJson(pair.value) : pair.value.ToString();

                    // Encryption is applied after serialization, so only the value text is
                    // encrypted while keys and type names stay readable in the file.
                    if (EnableEncryption)
                        serializedValue = Cryptography.Encrypt(serializedValue, "PREFS", false);
                }
                catch
                {
                    // A value that fails to serialize or encrypt is logged and left out of the
                    // file; the other keys are still saved.
                    Debug.LogError("Failed to save key: " + pair.key);
                }

                if (serializedValue != null)
                    list.Add(new PrefData
                    {
                        key = pair.key,
                        value = serializedValue,
                        type = pair.type.ToString()
                    });
            }

            return list;
        }

        // rebuild entries from the save format
        private void LoadSaveData(List<PrefData> dataList)
        {
            foreach (var data in dataList)
            {
                // The first record for a key wins; later duplicates are logged and skipped.
                if (dictionary.ContainsKey(data.key))
                {
                    Debug.LogError("Removed duplicate key: " + data.key);
                    continue;
                }

                if (string.IsNullOrEmpty(data.key) ||
                    string.IsNullOrEmpty(data.value) ||
                    string.IsNullOrEmpty(data.type))
                    continue;

                // Type.GetType without an assembly name searches only the calling assembly and the
                // core library. If it returns null, the exception that follows inside the try is
                // caught, and the key is logged as failed and dropped.
                Type type = Type.GetType(data.type);
                object value = null;
                string json = null;

                try
                {
                    json = data.value;
                    if (EnableEncryption)
                    {
                        json = Cryptography.Decrypt(json, "PREFS", false);
                    }

                    value = IsParsedAsJson(type) ? JsonUtility.FromJson(json, type) : Util.Parse(json, type);
                }
                catch
                {
                    Debug.LogError("Failed to load key: " + data.key);
                }

                if (value != null)
                {
                    var entry = new PrefEntry
                    {
                        key = data.key,
                        value = value,
                        type = type
                    };

                    if (m_enableLog) Debug.Log(string.Format("Load: {0} {1} {2}", data.key, data.type, json));

                    dictionary[entry.key] = entry;
                }
            }

            // The list is rebuilt from the dictionary so both hold the same entries after loading.
            entries = dictionary.Values.ToList();
        }
    }
}
