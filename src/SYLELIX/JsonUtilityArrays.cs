using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    /// <summary>
    /// Lists and string dictionaries through JsonUtility, which only writes objects: a list is
    /// wrapped in an object, a dictionary is kept as parallel key and value lists.
    /// </summary>
    public static class JsonUtilityArrays
    {
        [Serializable]
        class ListWrapper<T>
        {
            public List<T> items;
        }

        [Serializable]
        class DictionaryWrapper
        {
            public List<string> keys = new List<string>();
            public List<string> values = new List<string>();
        }

        public static string ToJson<T>(List<T> list)
        {
            return JsonUtility.ToJson(new ListWrapper<T> { items = list });
        }

        /// <summary>
        /// Reads into overwrite (and the elements it already holds) when given, else into a new list.
        /// </summary>
        public static List<T> FromJson<T>(string json, List<T> overwrite)
        {
            var wrapper = new ListWrapper<T> { items = overwrite ?? new List<T>() };
            JsonUtility.FromJsonOverwrite(json, wrapper);
            return wrapper.items;
        }

        public static string ToJson(Dictionary<string, string> dictionary)
        {
            var wrapper = new DictionaryWrapper();
            foreach (var pair in dictionary)
            {
                wrapper.keys.Add(pair.Key);
                wrapper.values.Add(pair.Value);
            }
            return JsonUtility.ToJson(wrapper);
        }

        /// <summary>
        /// Keys are parsed from their text with Util.Parse and values read as JsonUtility JSON (values
        /// that Prefs keeps as text are parsed too); values already held in overwrite are read into
        /// rather than replaced.
        /// </summary>
        public static Dictionary<T, K> FromJson<T, K>(string json, Dictionary<T, K> overwrite)
        {
            var wrapper = JsonUtility.FromJson<DictionaryWrapper>(json);
            var dictionary = overwrite ?? new Dictionary<T, K>();
            for (int i = 0; i < wrapper.keys.Count; i++)
            {
                T key = wrapper.keys[i].Parse<T>();
                K value;
                if (dictionary.TryGetValue(key, out value) && value != null && !typeof(K).IsValueType && Prefs.IsParsedAsJson(typeof(K)))
                {
                    JsonUtility.FromJsonOverwrite(wrapper.values[i], value);
                }
                else
                {
                    dictionary[key] = Prefs.IsParsedAsJson(typeof(K)) ? JsonUtility.FromJson<K>(wrapper.values[i]) : wrapper.values[i].Parse<K>();
                }
            }
            return dictionary;
        }
    }
}
