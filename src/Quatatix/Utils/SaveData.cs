/*
 * Persists a tree of typed values in Unity PlayerPrefs. SaveDictionary keeps its entries in
 * memory. On Save it writes an index string of type codes and keys, then each value under a
 * slash-joined key path; nested collections save themselves under their own prefix. Load reads the
 * index back and rebuilds each entry with its recorded type, recursing into nested dictionaries
 * and lists. SaveData owns the lazily built Root, the version check that decides whether stored
 * data is loaded at all, invariant-culture text conversion, and lookup tables between value types,
 * type enums and codes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UPrefs = UnityEngine.PlayerPrefs;

using NorvaFen.Tools;


namespace Quatatix.Utils
{
    /// <summary>
    /// Save data
    /// </summary>
    public static class SaveData
    {
        #region CONST

        /// <summary>
        /// Written next to the data on every Save. Root loads stored data only when the stored
        /// number equals this, so changing it makes existing saves start over as empty.
        /// </summary>
        public const int SAVE_DATA_DEV_VERSION = 3;

        /// <summary>
        /// Every tree key begins with '/' because the root's FullKey is empty, so this key never
        /// collides with a saved entry.
        /// </summary>
        private const string DEV_VERSION_KEY = "##saveDataDevVersion##";

        #endregion

        #region INIT SAVE DATA

        /// <summary>
        /// Builds the two reverse lookup tables from the SaveDataTypes members, skipping members
        /// whose value type or code is null. A duplicate is logged, and the following
        /// Dictionary.Add then throws, which fails type initialization.
        /// </summary>
        static SaveData()
        {
            // Init enum tables
            var typeEnums = new HashSet<SaveDataTypes>();

            foreach (var value in Enum.GetValues(typeof(SaveDataTypes)))
                typeEnums.Add((SaveDataTypes)value);

            s_TypeEnumsByValueTypes = new Dictionary<Type, SaveDataTypes>();

            foreach (var typeEnum in typeEnums)
            {
                // Nullable members map to typeof(T?), but a boxed nullable reports its underlying
                // type, so lookups by object never land on those entries.
                var valueType = typeEnum.GetValueType();

                if (valueType != null)
                {
                    if (s_TypeEnumsByValueTypes.ContainsKey(valueType))
                        Debug.LogError($"Multiple types with value type: {valueType}");

                    s_TypeEnumsByValueTypes.Add(valueType, typeEnum);
                }
            }

            s_TypeEnumsByCodes = new Dictionary<string, SaveDataTypes>();

            foreach (var typeEnum in typeEnums)
            {
                var typeCode = typeEnum.GetCode();

                if (typeCode != null)
                {
                    if (s_TypeEnumsByCodes.ContainsKey(typeCode))
                        Debug.LogError($"Multiple types with code: {typeCode}");

                    s_TypeEnumsByCodes.Add(typeCode, typeEnum);
                }
            }
        }

        #endregion

        #region PUBLIC PROPS

        /// <summary>
        /// Determines if logging is enabled
        /// </summary>
        public static bool Logging
        {
            // When true, Save and SaveRaw write each step to the Unity log.
            get; set;
        }

        #endregion

        #region ROOT

        /// <summary>
        /// Null until Root is first read, and again after Reset.
        /// </summary>
        private static SaveDictionary s_Root;

        /// <summary>
        /// Root data object
        /// </summary>
        public static SaveDictionary Root
        {
            get
            {
                if (s_Root == null)
                {
                    s_Root = new SaveDictionary();
                    // An empty prefix makes child keys "/name" and grandchildren "/name/child".
                    s_Root.FullKey = string.Empty;

                    // Stored entries are loaded only when the version key matches; otherwise the
                    // root starts empty, and the next Save overwrites the keys it writes.
                    if (UPrefs.GetInt(DEV_VERSION_KEY, 0) == SAVE_DATA_DEV_VERSION)
                    {
                        s_Root.Load();
                        Debug.Log("Loaded save-data");
                        s_Root.Dump();
                    }
                }

                return s_Root;
            }
        }

        #endregion

        #region SAVE TO DEVICE

        /// <summary>
        /// Writes the whole tree recursively from the root, then the version key, then flushes
        /// PlayerPrefs to storage; reading Root here builds and loads it first if needed.
        /// </summary>
        public static void Save()
        {
            if (Logging)
                Debug.Log("SaveData.Save");

            Root.Save();
            // The version is stamped after the data, so the next Root load accepts what was just
            // written.
            UPrefs.SetInt(DEV_VERSION_KEY, SAVE_DATA_DEV_VERSION);

            UPrefs.Save();
        }

        #endregion

        #region RESET

        /// <summary>
        /// Erases every PlayerPrefs key, including the version key and keys written elsewhere, and
        /// drops the in-memory tree; the next Root access finds no matching version and builds an
        /// empty root.
        /// </summary>
        public static void Reset()
        {
            UPrefs.DeleteAll();
            s_Root = null;

            UPrefs.Save();
        }

        #endregion

        #region HELPERS

        /// <summary>
        /// Reverse of GetValueType, filled in the static constructor; used to tag values with a
        /// code when saving.
        /// </summary>
        private static Dictionary<Type, SaveDataTypes> s_TypeEnumsByValueTypes;
        /// <summary>
        /// Reverse of GetCode; used to resolve the codes read back from an index string.
        /// </summary>
        private static Dictionary<string, SaveDataTypes> s_TypeEnumsByCodes;

        public static SaveDataTypes TypeEnumFromType(Type type)
        {
            // Types with no table entry, such as a List<int> or any class not listed, give
            // Unknown.
            if (s_TypeEnumsByValueTypes.TryGetValue(type, out var typeEnum))
                return typeEnum;
            else
                return SaveDataTypes.Unknown;
        }

        public static SaveDataTypes TypeEnumFromObject(object obj)
        {
            // GetType is called on obj, so it must not be null.
            return TypeEnumFromType(obj.GetType());
        }

        public static SaveDataTypes TypeEnumFromCode(string code)
        {
            if (s_TypeEnumsByCodes.TryGetValue(code, out var typeEnum))
                return typeEnum;
            else
                return SaveDataTypes.Unknown;
        }

        public static string TypeCodeFromObject(object obj)
        {
            // Null for values whose type has no code.
            return TypeEnumFromObject(obj).GetCode();
        }

        /// <summary>
        /// Invariant culture keeps the text the same on any device locale: 1.5f becomes "1.5",
        /// never "1,5". Each case unboxes to the exact type that the enum lookup matched.
        /// </summary>
        private static string ToString(object value)
        {
            switch (TypeEnumFromObject(value))
            {
                case SaveDataTypes.Bool:
                    return Convert.ToString((bool)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.SignedByte:
                    return Convert.ToString((sbyte)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Byte:
                    return Convert.ToString((byte)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Short:
                    return Convert.ToString((short)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.UnsignedShort:
                    return Convert.ToString((ushort)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Int:
                    return Convert.ToString((int)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.UnsignedInt:
                    return Convert.ToString((uint)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Long:
                    return Convert.ToString((long)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.UnsignedLong:
                    return Convert.ToString((ulong)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Float:
                    return Convert.ToString((float)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Double:
                    return Convert.ToString((double)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Decimal:
                    return Convert.ToString((decimal)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.Char:
                    return Convert.ToString((char)value, CultureInfo.InvariantCulture);
                case SaveDataTypes.String:
                    return (string)value;
                default:
                    // Collections never arrive here, because SaveRaw handles them first; unknown
                    // types log and throw.
                    Debug.LogError($"Attempted to convert a value of type {value.GetType()} to string");
                    throw new ArgumentException(string.Empty, nameof(value));
            }
        }

        /// <summary>
        /// Inverse of ToString for a given type enum, also in invariant culture, so "1.5" read as
        /// Float gives 1.5f. Text that does not parse for the type makes Convert throw, as "abc"
        /// does for Int.
        /// </summary>
        private static object FromString(SaveDataTypes type, string valueString)
        {
            switch (type)
            {
                case SaveDataTypes.Bool:
                    return Convert.ToBoolean(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.SignedByte:
                    return Convert.ToSByte(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Byte:
                    return Convert.ToByte(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Short:
                    return Convert.ToInt16(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.UnsignedShort:
                    return Convert.ToUInt16(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Int:
                    return Convert.ToInt32(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.UnsignedInt:
                    return Convert.ToUInt32(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Long:
                    return Convert.ToInt64(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.UnsignedLong:
                    return Convert.ToUInt64(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Float:
                    return Convert.ToSingle(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Double:
                    return Convert.ToDouble(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Decimal:
                    return Convert.ToDecimal(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.Char:
                    return Convert.ToChar(valueString, CultureInfo.InvariantCulture);
                case SaveDataTypes.String:
                    return valueString;
                default:
                    throw new ArgumentException(string.Empty, "value");
            }
        }

        #endregion

        #region SAVE

        /// <summary>
        /// Collections write their own subtree under their FullKey and ignore fullKey. Every other
        /// value is stored as a PlayerPrefs string, so int 5 under "/score" is written as "5".
        /// </summary>
        public static void SaveRaw(string fullKey, object value)
        {
            if (value is SaveDataCollection coll)
            {
                coll.Save();
            }
            else
            {
                if (Logging)
                    Debug.Log($"({fullKey}) {ToString(value)}");
                UPrefs.SetString(fullKey, ToString(value));
            }
        }

        #endregion

        #region LOAD

        /// <summary>
        /// The type comes from an index entry. Collections are constructed and load their own
        /// subtree at fullKey; scalars are read as strings and parsed back. Unknown, from an
        /// unrecognized code, reaches FromString's default and throws.
        /// </summary>
        public static object LoadRaw(string fullKey, SaveDataTypes type)
        {
            switch (type)
            {
                case SaveDataTypes.SaveList:
                    return new SaveList(fullKey);
                case SaveDataTypes.SaveDictionary:
                    return new SaveDictionary(fullKey);
                default:
                    // PlayerPrefs.GetString yields an empty string for a missing key, which the
                    // String case returns as is.
                    return FromString(type, UPrefs.GetString(fullKey));
            }
        }

        #endregion
    }

    /// <summary>
    /// Base class for save-data collections
    /// </summary>
    public abstract class SaveDataCollection
    {
        /// <summary>
        /// Number of entries
        /// </summary>
        public abstract int Count
        {
            get;
        }

        /// <summary>
        /// Clears
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Save
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// Load
        /// </summary>
        public abstract void Load();

        /// <summary>
        /// Dump values to log
        /// </summary>
        public abstract void Dump();

        /// <summary>
        /// The fully-qualifed key
        /// </summary>
        public string FullKey
        {
            // FullKey is the PlayerPrefs prefix for this collection: its index and children are
            // stored under FullKey, '/' and their key. It must be set before Save or Load.
            get;
            set;
        }
    }

    /// <summary>
    /// Base class for save-data collections of specified key and value-type
    /// </summary>
    /// <typeparam name="TKey">Type of key</typeparam>
    public abstract class SaveDataCollection<TKey> : SaveDataCollection
    {
        #region RAW ACCESS

        /// <summary>
        /// Gets the fully-qualified key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Fully qualified key</returns>
        protected abstract string GetFullKey(TKey key);

        /// <summary>
        /// Gets the raw object-stored value
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Object-typed value</returns>
        protected abstract object GetRaw(TKey key);

        /// <summary>
        /// Sets the raw object-stored value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Object-typed value</param>
        protected abstract void SetRaw(TKey key, object value);

        #endregion

        #region DELETE

        /// <summary>
        /// Deletes the entry at given key
        /// </summary>
        /// <param name="key">Key</param>
        public abstract void Delete(TKey key);

        #endregion

        #region PRIMITIVES

        /// <summary>
        /// Gets a primitive value
        /// </summary>
        /// <typeparam name="T">Primitive type</typeparam>
        /// <param name="key">Key</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Value at key or default value</returns>
        public T GetPrimitive<T>(TKey key, T defaultValue)
            where T : struct
        {
            // The pattern matches only the exact boxed type, so an int stored under the key and
            // read as long returns defaultValue, as a missing key does.
            if (GetRaw(key) is T value)
                return value;
            else
                return defaultValue;
        }

        /// <summary>
        /// Sets a primitive value
        /// </summary>
        /// <typeparam name="T">Primitive type</typeparam>
        /// <param name="key">Key</param>
        /// <param name="value">Value (must be primitive type)</param>
        public void SetPrimitive<T>(TKey key, T value)
            where T : struct
        {
            // For SaveDictionary this only updates memory; PlayerPrefs changes on the next Save of
            // the tree.
            SetRaw(key, value);
        }

        #endregion

        #region NULLABLES

        /// <summary>
        /// Gets a value
        /// </summary>
        /// <typeparam name="T">Primitive type</typeparam>
        /// <param name="key">Key</param>
        /// <returns>Value at key (null if doesn't exist of different type)</returns>
        public T? GetNullable<T>(TKey key)
            where T : struct
        {
            // Same exact-type match as GetPrimitive; null stands for a missing or mismatched
            // value.
            if (GetRaw(key) is T value)
                return value;
            else
                return null;
        }

        /// <summary>
        /// Sets a nullable value, deleting the entry when null
        /// </summary>
        /// <typeparam name="T">Primitive type</typeparam>
        /// <param name="key">Key</param>
        /// <param name="value">Value (must be primitive type)</param>
        public void SetNullable<T>(TKey key, T? value)
            where T : struct
        {
            // Null deletes the key rather than storing null, so the key disappears from the next
            // saved index.
            if (value != null)
                SetRaw(key, value.Value);
            else
                Delete(key);
        }

        #endregion

        #region STRING

        /// <summary>
        /// Gets a string value
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Value at key (null if doesn't exist or of different type)</returns>
        public string GetString(TKey key)
        {
            // Returns null both for a missing key and for a value that is not a string.
            return GetRaw(key) as string;
        }

        /// <summary>
        /// Sets a string value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void SetString(TKey key, string value)
        {
            // A null value reaches SetRaw, which removes the key in SaveDictionary.
            SetRaw(key, value);
        }

        #endregion

        #region COLLECTION

        /// <summary>
        /// Gets the inner collection at key
        /// </summary>
        /// <typeparam name="T">Type of collection</typeparam>
        /// <param name="key">Key</param>
        /// <returns>Collection</returns>
        public T GetCollection<T, TResultKey>(TKey key)
            where T : SaveDataCollection<TResultKey>
        {
            // Null when the key is missing or holds something other than a T.
            return GetRaw(key) as T;
        }

        /// <summary>
        /// Gets or creates the inner collection at key
        /// </summary>
        /// <typeparam name="T">Type of collection</typeparam>
        /// <param name="key">Key</param>
        /// <returns>Collection</returns>
        public T GetOrCreateCollection<T, TResultKey>(TKey key)
            where T : SaveDataCollection<TResultKey>, new()
        {
            var coll = GetCollection<T, TResultKey>(key);

            // When absent or of another type, a new collection is made with a key path under this
            // one and stored here, replacing whatever held the key. Example:
            // Root.Dictionary("stats") gets FullKey "/stats".
            if (coll == null)
            {
                coll = new T
                {
                    FullKey = GetFullKey(key)
                };
                // Loading before attaching restores data saved earlier at that path; without it an
                // empty collection would overwrite the stored subtree on the next Save.
                coll.Load();

                SetRaw(key, coll);
            }

            return coll;
        }

        #endregion

        #region DICTIONARY

        /// <summary>
        /// Gets the inner dictionary at key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Collection</returns>
        public SaveDictionary Dictionary(TKey key)
        {
            // Child dictionaries use string keys.
            return GetOrCreateCollection<SaveDictionary, string>(key);
        }
        #endregion

        #region LIST

        /// <summary>
        /// Gets the inner list at key
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Collection</returns>
        public SaveList List(TKey key)
        {
            // Child lists use int keys.
            return GetOrCreateCollection<SaveList, int>(key);
        }
        #endregion

        #region HELPERS

        /// <summary>
        /// Saves the value by specified key
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void Save<T>(TKey key, T value)
        {
            // The per-type handler returned by SaveTypeInfo.FromType<T>() does the writing, the
            // same path Set<T> takes.
            SaveTypeInfo.FromType<T>().Save(this, key, value);
        }

        /// <summary>
        /// Loads the value by specified key
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void Load<T>(TKey key, T value)
        {
            // Passes value as the last argument and null as the default, the reverse of Get, which
            // passes a default and null.
            SaveTypeInfo.FromType<T>().Load(this, key, null, value);
        }

        /// <summary>
        /// Gets the value by specified key
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="key">Key</param>
        public T Get<T>(TKey key)
        {
            // Uses default(T) as the fallback and casts the handler's result to T.
            return (T)SaveTypeInfo.FromType<T>().Load(this, key, default(T), null);
        }

        /// <summary>
        /// Gets the value by specified key
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="key">Key</param>
        /// <param name="defaultValue">Default value</param>
        public T Get<T>(TKey key, T defaultValue)
        {
            // Same as the overload above, but with a caller-chosen fallback.
            return (T)SaveTypeInfo.FromType<T>().Load(this, key, defaultValue, null);
        }

        /// <summary>
        /// Sets the value by specified key
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void Set<T>(TKey key, T value)
        {
            // Identical to Save<T>.
            SaveTypeInfo.FromType<T>().Save(this, key, value);
        }

        #endregion
    }

    /// <summary>
    /// Save data type info extensions
    /// </summary>
    public static class SaveDataTypesExtensions
    {
        /// <summary>
        /// Gets the category of the given type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Category</returns>
        public static SaveDataTypes Category(this SaveDataTypes type)
        {
            // Groups each member under the first member of its group: Null (Null, Unknown), Bool
            // (non-nullable scalars and string), NullableBool (nullable scalars), SaveList (the
            // two save collections) and Enumerable (Enumerable, List and the two saveable kinds).
            // Any other value throws.
            switch (type)
            {
                case SaveDataTypes.Null:
                case SaveDataTypes.Unknown:
                    return SaveDataTypes.Null;
                case SaveDataTypes.Bool:
                case SaveDataTypes.SignedByte:
                case SaveDataTypes.Byte:
                case SaveDataTypes.Short:
                case SaveDataTypes.UnsignedShort:
                case SaveDataTypes.Int:
                case SaveDataTypes.UnsignedInt:
                case SaveDataTypes.Long:
                case SaveDataTypes.UnsignedLong:
                case SaveDataTypes.Float:
                case SaveDataTypes.Double:
                case SaveDataTypes.Decimal:
                case SaveDataTypes.Char:
                case SaveDataTypes.String:
                    return SaveDataTypes.Bool;
                case SaveDataTypes.NullableBool:
                case SaveDataTypes.NullableByte:
                case SaveDataTypes.NullableShort:
                case SaveDataTypes.NullableUnsignedShort:
                case SaveDataTypes.NullableInt:
                case SaveDataTypes.NullableUnsignedInt:
                case SaveDataTypes.NullableLong:
                case SaveDataTypes.NullableUnsignedLong:
                case SaveDataTypes.NullableFloat:
                case SaveDataTypes.NullableDouble:
                case SaveDataTypes.NullableDecimal:
                case SaveDataTypes.NullableChar:
                    return SaveDataTypes.NullableBool;
                case SaveDataTypes.SaveList:
                case SaveDataTypes.SaveDictionary:
                    return SaveDataTypes.SaveList;
                case SaveDataTypes.Enumerable:
                case SaveDataTypes.List:
                case SaveDataTypes.DictionarySaveable:
                case SaveDataTypes.ListSaveable:
                    return SaveDataTypes.Enumerable;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Gets the expected value type of the specified save-data types
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Value type</returns>
        public static Type GetValueType(this SaveDataTypes type)
        {
            // CLR type of each member, or null where no single type applies. Members with null are
            // left out of the lookup table built in SaveData's static constructor.
            switch (type)
            {
                case SaveDataTypes.Null:
                    return null;
                case SaveDataTypes.Unknown:
                    return null;
                case SaveDataTypes.Bool:
                    return typeof(bool);
                case SaveDataTypes.SignedByte:
                    return typeof(sbyte);
                case SaveDataTypes.Byte:
                    return typeof(byte);
                case SaveDataTypes.Short:
                    return typeof(short);
                case SaveDataTypes.UnsignedShort:
                    return typeof(ushort);
                case SaveDataTypes.Int:
                    return typeof(int);
                case SaveDataTypes.UnsignedInt:
                    return typeof(uint);
                case SaveDataTypes.Long:
                    return typeof(long);
                case SaveDataTypes.UnsignedLong:
                    return typeof(ulong);
                case SaveDataTypes.Float:
                    return typeof(float);
                case SaveDataTypes.Double:
                    return typeof(double);
                case SaveDataTypes.Decimal:
                    return typeof(decimal);
                case SaveDataTypes.Char:
                    return typeof(char);
                case SaveDataTypes.String:
                    return typeof(string);
                case SaveDataTypes.NullableBool:
                    return typeof(bool?);
                case SaveDataTypes.NullableByte:
                    return typeof(byte?);
                case SaveDataTypes.NullableShort:
                    return typeof(short?);
                case SaveDataTypes.NullableUnsignedShort:
                    return typeof(ushort?);
                case SaveDataTypes.NullableInt:
                    return typeof(int?);
                case SaveDataTypes.NullableUnsignedInt:
                    return typeof(uint?);
                case SaveDataTypes.NullableLong:
                    return typeof(long?);
                case SaveDataTypes.NullableUnsignedLong:
                    return typeof(ulong?);
                case SaveDataTypes.NullableFloat:
                    return typeof(float?);
                case SaveDataTypes.NullableDouble:
                    return typeof(double?);
                case SaveDataTypes.NullableDecimal:
                    return typeof(decimal?);
                case SaveDataTypes.NullableChar:
                    return typeof(char?);
                case SaveDataTypes.SaveList:
                    return typeof(SaveList);
                case SaveDataTypes.SaveDictionary:
                    return typeof(SaveDictionary);
                case SaveDataTypes.Enumerable:
                    return null;
                case SaveDataTypes.List:
                    return null;
                case SaveDataTypes.DictionarySaveable:
                    return null;
                case SaveDataTypes.ListSaveable:
                    return null;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Gets the type as it is stored
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Stored type</returns>
        public static SaveDataTypes GetStorageType(this SaveDataTypes type)
        {
            // Maps a type to the member it is written as, chosen by category.
            switch (Category(type))
            {
                case SaveDataTypes.Null:
                    return SaveDataTypes.Null;
                case SaveDataTypes.Bool:
                    return type;
                case SaveDataTypes.NullableBool:
                    // Offset mapping: the result is Bool moved forward by the type's distance from
                    // NullableBool, so NullableBool gives Bool; it depends on the declared order
                    // of the enum members.
                    return type - SaveDataTypes.NullableBool + SaveDataTypes.Bool;
                case SaveDataTypes.SaveList:
                    return type;
                case SaveDataTypes.Enumerable:
                    // The enumerable kinds are stored as SaveList, except DictionarySaveable,
                    // which is stored as SaveDictionary.
                    switch (type)
                    {
                        case SaveDataTypes.Enumerable:
                        case SaveDataTypes.List:
                        case SaveDataTypes.ListSaveable:
                            return SaveDataTypes.SaveList;
                        case SaveDataTypes.DictionarySaveable:
                            return SaveDataTypes.SaveDictionary;
                    }
                    break;
            }

            // Reached through the break above for an Enumerable-category member not listed there.
            throw new ArgumentException();
        }

        /// <summary>
        /// Gets the code for the given storage type (null for collections)
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Type code</returns>
        public static string GetCode(this SaveDataTypes type)
        {
            // Short codes written in each dictionary's index string. They must stay unique, or the
            // static constructor throws; changing one makes saved indexes that use it resolve to
            // Unknown.
            switch (type)
            {
                case SaveDataTypes.Bool:
                    return "B";
                case SaveDataTypes.SignedByte:
                    return "sB";
                case SaveDataTypes.Byte:
                    return "uB";
                case SaveDataTypes.Short:
                    return "sS";
                case SaveDataTypes.UnsignedShort:
                    return "uS";
                case SaveDataTypes.Int:
                    return "sI";
                case SaveDataTypes.UnsignedInt:
                    return "uI";
                case SaveDataTypes.Long:
                    return "sL";
                case SaveDataTypes.UnsignedLong:
                    return "uL";
                case SaveDataTypes.Float:
                    return "F";
                case SaveDataTypes.Double:
                    return "D";
                case SaveDataTypes.Decimal:
                    return "M";
                case SaveDataTypes.Char:
                    return "C";
                case SaveDataTypes.String:
                    return "S";
                case SaveDataTypes.SaveList:
                    return "SL";
                case SaveDataTypes.SaveDictionary:
                    return "SD";
                default:
                    // Null, Unknown, the nullables and the enumerable kinds have no code.
                    return null;
            }
        }
    }

    /// <summary>
    /// Represents a data structure for primitives and collections of known supported types
    /// </summary>
    public class SaveDictionary : SaveDataCollection<string>
    {
        #region INIT

        /// <summary>
        /// Create
        /// </summary>
        public SaveDictionary()
        {
            // Ordinal sorting keeps key order, and so the index string, the same on every save
            // whatever the culture.
            entries = new SortedDictionary<string, object>(StringComparer.Ordinal);
        }

        /// <summary>
        /// Create by loading from specified key
        /// </summary>
        public SaveDictionary(string fullKey)
            : this()
        {
            // Loads at once; LoadRaw relies on this to rebuild nested dictionaries.
            FullKey = fullKey;
            Load();
        }

        #endregion

        #region KEYS

        private string IndexKey
        {
            get; set;
        }

        protected override string GetFullKey(string key)
        {
            // Example: FullKey "/stats" and key "wins" give "/stats/wins".
            return FullKey + "/" + key;
        }

        private static string CombineKeys(string fullKey, string subKey)
        {
            return fullKey + "/" + subKey;
        }

        private string EscapeIndexKey(string indexString)
        {
            // NO ESCAPING FOR NOW
            return indexString;
        }

        private string UnescapeIndexKey(string indexString)
        {
            // NO UNESCAPING FOR NOW
            return indexString;
        }

        #endregion

        #region COUNT

        public override int Count
        {
            get
            {
                return entries.Count;
            }
        }

        #endregion

        #region CLEAR

        public override void Clear()
        {
            entries.Clear();
        }

        #endregion

        #region DELETE

        public override void Delete(string key)
        {
            // Only memory changes here. The stored key stays in PlayerPrefs but is missing from
            // the next saved index, so Load no longer reads it.
            entries.Remove(key);
        }

        #endregion

        #region SAVE

        /// <summary>
        /// Saves
        /// </summary>
        private void SaveIndex()
        {
            // Index format: code:key pairs joined by '|', in key order. Example: score = 5 (int)
            // and stats (SaveDictionary) give "sI:score|SD:stats".
            var sb = new System.Text.StringBuilder();

            foreach (var entry in entries)
            {
                if (sb.Length > 0)
                    sb.Append("|");

                sb.Append(SaveData.TypeCodeFromObject(entry.Value));
                sb.Append(":");
                sb.Append(EscapeIndexKey(entry.Key));
            }

            // The index is a String and takes the scalar path of SaveRaw; for the root it is
            // stored at "/##index##".
            SaveData.SaveRaw(GetFullKey("##index##"), sb.ToString());
        }

        /// <summary>
        /// Saves entry at location
        /// </summary>
        /// <param name="subKey">Local index key</param>
        /// <param name="value">Value to save</param>
        private void SaveEntry(string subKey, object value)
        {
            SaveData.SaveRaw(GetFullKey(subKey), value);
        }

        public override void Save()
        {
            // Index first, then the values in the same key order; nested collections recurse
            // through SaveRaw.
            SaveIndex();

            foreach (var entry in entries)
            {
                SaveEntry(entry.Key, entry.Value);
            }
        }

        #endregion

        #region LOAD

        /// <summary>
        /// One parsed index item: the key and the type its code resolved to.
        /// </summary>
        private struct IndexEntry
        {
            public string Key;
            public SaveDataTypes Type;

            public IndexEntry(string key, SaveDataTypes type)
            {
                Key = key;
                Type = type;
            }
        }

        private IEnumerable<IndexEntry> LoadIndex()
        {
            // A missing index reads as an empty string, so a collection with nothing stored loads
            // with no entries.
            var indexString = (string)SaveData.LoadRaw(GetFullKey("##index##"), SaveDataTypes.String) ?? string.Empty;

            // parse manually
            int cursor = 0;
            // Trace for "sI:score|SD:stats": the first pass finds ':' at 2 and '|' at 8, giving
            // code "sI", key "score" and cursor 9. The second finds ':' at 11 and no further '|',
            // so the key runs to the end: "SD", "stats". Cursor 18 ends the loop.
            while (cursor < indexString.Length)
            {
                int typeStart = cursor;

                int typeEnd = indexString.IndexOf(':', cursor);
                // A segment without ':' makes the whole load throw.
                if (typeEnd < 0)
                    throw new Exception();

                int keyStart = typeEnd + 1;

                // The '|' search starts at cursor, so a key is everything between the first ':'
                // and the next '|'.
                int keyEnd = indexString.IndexOf('|', cursor);
                if (keyEnd < 0)
                    keyEnd = indexString.Length;

                string typeCode = indexString.Substring(typeStart, typeEnd - typeStart);
                string escapedKey = indexString.Substring(keyStart, keyEnd - keyStart);

                // Unrecognized codes give Unknown, which LoadRaw rejects by throwing.
                var type = SaveData.TypeEnumFromCode(typeCode);

                string key = UnescapeIndexKey(escapedKey);

                // Lazy: segments are parsed one at a time as Load iterates.
                yield return new IndexEntry(key, type);

                cursor = keyEnd + 1;
            }
        }

        private void LoadEntry(IndexEntry indexEntry)
        {
            // Add throws on a key already present, so an index that lists a key twice fails the
            // load.
            entries.Add(indexEntry.Key, SaveData.LoadRaw(GetFullKey(indexEntry.Key), indexEntry.Type));
        }

        public override void Load()
        {
            // Clearing first makes Load replace the in-memory state with the stored one instead of
            // merging.
            entries.Clear();

            foreach (var indexEntry in LoadIndex())
            {
                LoadEntry(indexEntry);
            }
        }

        #endregion

        #region RAW ACCESS

        protected override object GetRaw(string key)
        {
            // Null for a missing key; the typed getters turn it into their fallbacks.
            if (entries.TryGetValue(key, out var value))
                return value;
            else
                return null;
        }

        protected override void SetRaw(string key, object value)
        {
            // Null removes the key, so entries never hold null.
            if (value == null)
                entries.Remove(key);
            else
                entries[key] = value;
        }

        #endregion

        #region DUMP

        /// <summary>
        /// Root calls this after loading; here it logs nothing.
        /// </summary>
        public override void Dump()
        {
        }

        #endregion

        #region DATA MEMBERS

        /// <summary>
        /// Maps keys to boxed scalars, strings, or nested SaveDictionary and SaveList objects.
        /// </summary>
        private SortedDictionary<string, object> entries;

        #endregion
    }

}
