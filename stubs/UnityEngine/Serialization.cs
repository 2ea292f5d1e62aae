/*
 * Stand-in for the Unity engine's serialization: which fields the engine serializes (public or
 * [SerializeField], never properties, statics or [NonSerialized]), JsonUtility written on that
 * rule (FromJsonOverwrite writes into the nested objects and list elements it already holds),
 * and the deep copy that Instantiate makes of a hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    static class Serialized
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields the engine serializes; the engine's own types (this stand-in's) keep all their
        /// fields but those marked [NonSerialized]. An enum's own value field is none, so ToJson of an enum,
        /// as of a primitive or a string, gives "{}".</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (!s_Fields.TryGetValue(type, out fields))
            {
                var chain = new List<Type>();
                for (var t = type; t != null && !s_Bases.Contains(t); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                fields = chain
                    .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized && !f.IsSpecialName && IsSerializable(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Assembly == typeof(Object).Assembly))
                    .ToArray();
                s_Fields[type] = fields;
            }
            return fields;
        }

        static readonly HashSet<Type> s_Bases = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour),
            typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(ValueType)
        };

        internal static bool IsSerializable(Type type)
        {
            var element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsSerializable && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && !typeof(IDictionary).IsAssignableFrom(type));
        }

        /// <summary>The element type of an array or List, else null.</summary>
        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        internal static object New(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableObject.CreateInstance(type);
            }
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static bool IsPlainValue(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string);
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var builder = new StringBuilder();
            WriteObject(builder, obj);
            return builder.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            // For a type derived from UnityEngine.Object this stub still makes and fills a new
            // instance, whereas Unity's FromJson throws for such types and only FromJsonOverwrite
            // accepts them.
            var obj = Serialized.New(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            using (var doc = JsonDocument.Parse(json))
            {
                Overwrite(doc.RootElement, objectToOverwrite);
            }
        }

        #region Writing

        static void WriteObject(StringBuilder builder, object obj)
        {
            builder.Append('{');
            bool first = true;
            foreach (var field in Serialized.Fields(obj.GetType()))
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                builder.Append('"').Append(field.Name).Append("\":");
                WriteValue(builder, field.GetValue(obj), field.FieldType);
            }
            builder.Append('}');
        }

        static void WriteValue(StringBuilder builder, object value, Type type)
        {
            var element = Serialized.ElementType(type);
            if (type == typeof(string))
            {
                builder.Append(JsonSerializer.Serialize((string)value ?? string.Empty));
            }
            else if (type == typeof(bool))
            {
                builder.Append((bool)value ? "true" : "false");
            }
            else if (type.IsEnum)
            {
                builder.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                builder.Append(Convert.ToString(value is char ? (int)(char)value : value, CultureInfo.InvariantCulture));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                builder.Append("{\"instanceID\":").Append(value == null ? 0 : ((Object)value).GetInstanceID()).Append('}');
            }
            else if (element != null)
            {
                builder.Append('[');
                int i = 0;
                foreach (var item in (IEnumerable)value ?? new object[0])
                {
                    if (i++ > 0)
                    {
                        builder.Append(',');
                    }
                    WriteValue(builder, item, element);
                }
                builder.Append(']');
            }
            else
            {
                // No depth limit applies here, whereas Unity's serializer stops nesting
                // serializable classes at ten levels.
                WriteObject(builder, value ?? Serialized.New(type));
            }
        }

        #endregion

        #region Reading

        internal static void Overwrite(JsonElement json, object target)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            foreach (var field in Serialized.Fields(target.GetType()))
            {
                JsonElement value;
                if (json.TryGetProperty(field.Name, out value))
                {
                    field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
                }
            }
            var asset = target as ScriptableObject;
            JsonElement name;
            if (asset != null && json.TryGetProperty("m_Name", out name))
            {
                asset.name = name.GetString();
            }
        }

        static object Read(JsonElement json, Type type, object existing)
        {
            var element = Serialized.ElementType(type);
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            }
            if (type == typeof(bool))
            {
                return json.ValueKind == JsonValueKind.True || (json.ValueKind == JsonValueKind.Number && json.GetDouble() != 0);
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
            }
            if (type.IsPrimitive)
            {
                return type == typeof(char) ? (object)(char)json.GetInt32() : Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Assets are written inline, as nested objects of the type their "m_Script" names (or the field's).
                if (!typeof(ScriptableObject).IsAssignableFrom(type) || json.ValueKind != JsonValueKind.Object || json.TryGetProperty("instanceID", out _))
                {
                    return existing;
                }
                // This stub fills the asset the field already holds, or makes one of the type that
                // m_Script names or else the field's type, whereas Unity's JsonUtility creates no
                // UnityEngine.Object from nested JSON.
                var asset = existing ?? Serialized.New(Resources.ScriptType(json) ?? type);
                Overwrite(json, asset);
                return asset;
            }
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return existing;
                }
                var old = existing as IList;
                var items = new List<object>();
                int i = 0;
                foreach (var item in json.EnumerateArray())
                {
                    items.Add(Read(item, element, old != null && i < old.Count && !element.IsValueType ? old[i] : null));
                    i++;
                }
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = old ?? (IList)Activator.CreateInstance(type);
                list.Clear();
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            var target = existing ?? Serialized.New(type);
            Overwrite(json, target);
            return target;
        }

        #endregion
    }

    /// <summary>Instantiate: copies a GameObject and its children with the serialized fields of every
    /// component; references to objects inside the copied hierarchy point at their copies.</summary>
    static class Copier
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is ScriptableObject)
            {
                var copy = (Object)Serialized.New(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // An original that is not a ScriptableObject, GameObject or Component, such as a
            // TextAsset, fails this cast with InvalidCastException in this stub, whereas Unity's
            // Instantiate copies such objects too.
            var sourceObject = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CopyHierarchy(sourceObject, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = sourceObject.name + "(Clone)";
            if (parent != null)
            {
                clone.transform.SetParentQuiet(parent, worldPositionStays);
            }
            if (clone.activeInHierarchy)
            {
                Awaken(clone);
            }
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyTransform(source.transform);
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            foreach (var component in source.m_Components)
            {
                if (!(component is Transform))
                {
                    var made = (Component)Activator.CreateInstance(component.GetType(), true);
                    made.m_GameObject = copy;
                    copy.m_Components.Add(made);
                    map[component] = made;
                    if (component is Behaviour)
                    {
                        ((Behaviour)made).SetEnabledQuiet(((Behaviour)component).enabled);
                    }
                }
            }
            foreach (var child in source.transform.m_Children)
            {
                var childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        static void Awaken(GameObject go)
        {
            foreach (var component in go.m_Components.ToArray())
            {
                Lifecycle.Awaken(component);
            }
            foreach (var child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Awaken(child.gameObject);
                }
            }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in Serialized.Fields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map));
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null || Serialized.IsPlainValue(type))
            {
                return value;
            }
            if (value is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            var element = Serialized.ElementType(type);
            if (element != null)
            {
                var source = (IList)value;
                var list = type.IsArray ? (IList)Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < source.Count; i++)
                {
                    var item = CopyValue(source[i], element, map);
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                return value;
            }
            var copy = Serialized.New(value.GetType());
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
