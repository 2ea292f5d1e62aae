/*
 * Stand-in for the Unity engine's Resources: reads the files of the Resources folder copied beside
 * the build. Any file is a TextAsset; a .json file is also an asset of the type its "m_Script"
 * field names (or the type asked for), read with JsonUtility. Loaded assets are kept, so a second
 * load gives the same object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f))
            {
                var asset = LoadFile(file, type);
                if (asset != null)
                {
                    return asset;
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f)
                .Select(f => LoadFile(f, typeof(T))).OfType<T>().ToArray();
        }

        static Object LoadFile(string file, Type type)
        {
            if (type == typeof(TextAsset) || !file.EndsWith(".json", StringComparison.Ordinal) || !(type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)))
            {
                return type.IsAssignableFrom(typeof(TextAsset)) ? Cached(file + "|text", () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) }) : null;
            }
            var asset = Cached(file, () =>
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    var assetType = ScriptType(doc.RootElement) ?? (type != typeof(Object) ? type : null);
                    if (assetType == null)
                    {
                        return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
                    }
                    var so = ScriptableObject.CreateInstance(assetType);
                    so.name = Path.GetFileNameWithoutExtension(file);
                    JsonUtility.Overwrite(doc.RootElement, so);
                    return so;
                }
            });
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object Cached(string key, Func<Object> load)
        {
            Object asset;
            if (!s_Assets.TryGetValue(key, out asset))
            {
                asset = load();
                s_Assets[key] = asset;
            }
            return asset;
        }

        /// <summary>The type that a JSON asset's "m_Script" field names, by full or short name.</summary>
        internal static Type ScriptType(JsonElement json)
        {
            JsonElement script;
            if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("m_Script", out script) || script.ValueKind != JsonValueKind.String)
            {
                return null;
            }
            var name = script.GetString();
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => t.FullName == name || t.Name == name);
        }

        /// <summary>Forgets the loaded assets, so the next load reads the files again (as a new run would).</summary>
        internal static void Unload()
        {
            s_Assets.Clear();
        }
    }
}
