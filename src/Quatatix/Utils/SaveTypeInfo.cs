/*
 * Chooses, caches and runs a per-type strategy for writing values into and reading them from
 * SaveDataCollection objects, and adds three Unity-serializable nullable wrappers. FromType looks
 * a type up in a static cache, and on a miss Create picks a strategy by testing, in order,
 * primitive, string, Nullable<>, SaveDictionary, SaveList, ISaveable<>, IList<>, IEnumerable<> and
 * decimal, falling back to a NullSaveTypeInfo with an error log. Each strategy states what it
 * supports through CanSave, CanCreate, CanDefault and CanMutate, and the untyped Save and Load in
 * SaveTypeInfo<T> use these flags to route to typed overrides. Sequence strategies fetch their
 * item type's strategy in Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

namespace Quatatix.Utils
{
  /// <summary>
  /// Untyped base, so strategies for different T can share one cache and be called with object
  /// values.
  /// </summary>
  public abstract class SaveTypeInfo
  {
    /// <summary>
    /// Holds one strategy per type once created; entries are only added, never removed.
    /// </summary>
    private static Dictionary<Type, SaveTypeInfo> s_Cache = new Dictionary<Type, SaveTypeInfo>();

    public abstract bool CanSave { get; }
    public abstract bool CanCreate { get; }
    public abstract bool CanDefault { get; }
    public abstract bool CanMutate { get; }

    protected abstract void Init();
    public abstract void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, object value);
    public abstract object Load<TKey>(SaveDataCollection<TKey> collection, TKey key, object defaultValue, object mutableValue);

    protected SaveTypeInfo(Type type)
    {
      this.Type = type;
    }

    private static SaveTypeInfo Create(Type type, Type saveTypeInfoDefinition)
    {
      return Create(type, saveTypeInfoDefinition, type);
    }

    /// <summary>
    /// Reached only by reflection from MakeInstantiator, which supplies the type argument at
    /// runtime; its new() constraint is why that call happens only after a public parameterless
    /// constructor is found.
    /// </summary>
    private static Func<T> MakeGenericInstantiator<T>() where T : new()
    {
      return () =>
      {
        return new T();
      };
    }

    /// <summary>
    /// Returns a boxed Func&lt;type&gt; that calls the public parameterless constructor, or null
    /// when there is none; Create hands this to strategy constructors taking an instantiator, where
    /// null turns CanCreate off.
    /// </summary>
    private static object MakeInstantiator(Type type)
    {
      var ctor = type.GetConstructor(
        BindingFlags.Public | BindingFlags.Instance, 
        null, 
        new Type[]{ }, 
        new ParameterModifier[]{ }
      );

      if (ctor == null)
      {
        return null;
      }
      else
      {
        return typeof(SaveTypeInfo)
          .GetMethod("MakeGenericInstantiator", BindingFlags.Static | BindingFlags.NonPublic)
          .MakeGenericMethod(type)
          .Invoke(null, new object[] { });
      }
    }

    /// <summary>
    /// Closes the generic strategy definition over the given arguments, e.g.
    /// ListSaveTypeInfo&lt;,&gt; with List&lt;int&gt; and int. A constructor taking
    /// Func&lt;type&gt; gets an instantiator, possibly null; otherwise the parameterless
    /// constructor is used.
    /// </summary>
    private static SaveTypeInfo Create(Type type, Type saveTypeInfoDefinition, params Type[] arguments)
    {
      var saveTypeInfoType = saveTypeInfoDefinition.MakeGenericType(arguments);
      var instantiatorType = typeof(Func<>).MakeGenericType(type);

      var ctorWithArgs = saveTypeInfoType.GetConstructor(new Type[] { instantiatorType });

      if (ctorWithArgs != null)
      {
        return (SaveTypeInfo)ctorWithArgs.Invoke(new object[] { MakeInstantiator(type) });
      }
      else
      {
        var ctorEmpty = saveTypeInfoType.GetConstructor(new Type[] { });
        return (SaveTypeInfo)ctorEmpty.Invoke(new object[] { });
      }
    }

    private static SaveTypeInfo Create(Type type)
    {
      Debug.Log("Creating save type info for type: " + type.FullName);

      if (type.IsPrimitive)
        return Create(type, typeof(PrimitiveSaveTypeInfo<>));

      // Checked before the interface tests because string implements IEnumerable<char> and would
      // otherwise be saved as a sequence of chars.
      if (type == typeof(string))
        return new StringSaveTypeInfo();

      // For int? the strategy is NullableSaveTypeInfo<int>, closed over the inner type but
      // deriving from SaveTypeInfo<int?>, so the cast in FromType<int?> succeeds.
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
      {
        var innerType = type.GetGenericArguments()[0];
        return Create(type, typeof(NullableSaveTypeInfo<>), innerType);
      }

      if (type == typeof(SaveDictionary))
      {
        return new SaveDataCollectionSaveTypeInfo<SaveDictionary, string>();
      }

      if (type == typeof(SaveList))
      {
        return new SaveDataCollectionSaveTypeInfo<SaveList, int>();
      }

      // The type itself is appended because GetInterfaces on an interface type such as
      // IEnumerable<int> does not return that interface, so a declared IEnumerable<int> would
      // match nothing otherwise.
      var interfaces = type.GetInterfaces().Concat(new[] { type }).ToArray();
      var saveable = interfaces.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ISaveable<>));
      var list = interfaces.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
      var enumerable = interfaces.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));

      // For types implementing several, ISaveable wins over IList, and IList over IEnumerable.
      if (saveable != null)
      {
        var collectionType = saveable.GetGenericArguments()[0];
        // The key type comes from the collection's direct base type: ISaveable<SaveList> gives
        // collection SaveList and key int from SaveDataCollection<int>, so the collection must
        // derive directly from SaveDataCollection<TKey>.
        var collectionKeyType = collectionType.BaseType.GetGenericArguments()[0];

        return Create(type, typeof(SaveableSaveTypeInfo<, ,>), type, collectionType, collectionKeyType);
      }
      else if (list != null)
      {
        var itemType = list.GetGenericArguments()[0];

        return Create(type, typeof(ListSaveTypeInfo<, >), type, itemType);
      }
      else if (enumerable != null)
      {
        var itemType = enumerable.GetGenericArguments()[0];

        return Create(type, typeof(EnumerableSaveTypeInfo<, >), type, itemType);
      }
      else
      {
        // decimal is not a .NET primitive, so it reaches this branch and is given the primitive
        // strategy here.
        if (type == typeof(decimal))
          return Create(type, typeof(PrimitiveSaveTypeInfo<>));

        Debug.LogError(string.Format("No save type info found for type: {0}", type.ToString()));
        // Unsupported types still get a cached strategy with every flag false, so saves are
        // skipped and loads end in the error branch of Load.
        return Create(type, typeof(NullSaveTypeInfo<>), type);
      }
    }

    private static SaveTypeInfo FromType(Type type)
    {
      SaveTypeInfo saveTypeInfo;

      if (!s_Cache.TryGetValue(type, out saveTypeInfo))
      {
        saveTypeInfo = Create(type);
        s_Cache.Add(type, saveTypeInfo);
        // Init runs after the instance is cached, so an item type that leads back to a type still
        // being set up finds the cached instance instead of recursing without end.
        saveTypeInfo.Init();
      }

      return saveTypeInfo;
    }

    /// <summary>
    /// The cast holds because each strategy for T derives from SaveTypeInfo&lt;T&gt;;
    /// FromType&lt;string&gt;() returns the StringSaveTypeInfo.
    /// </summary>
    public static SaveTypeInfo<T> FromType<T>()
    {
      return (SaveTypeInfo<T>)FromType(typeof(T));
    }

    public Type Type { get; private set; }
  }

  /// <summary>
  /// Typed layer: subclasses override the typed members their flags advertise; the others throw
  /// NotSupportedException.
  /// </summary>
  public abstract class SaveTypeInfo<T> : SaveTypeInfo
  {
    protected SaveTypeInfo()
      : base(typeof(T))
    {
    }

    /// <summary>
    /// The value is cast to T; when CanSave is false nothing happens, so nested collections and
    /// unsupported types are skipped quietly.
    /// </summary>
    public override void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, object value)
    {
      if (this.CanSave)
        this.Save(collection, key, (T)value);
    }

    public virtual void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, T value)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Preference order: fill a given mutable object in place, then load with a given non-null
    /// default, then create, then load with a null default. For a string with default "x" the
    /// second branch returns the stored string or "x"; with no default the third gives the stored
    /// string or empty. If no flag applies it logs and throws InvalidOperationException.
    /// </summary>
    public override object Load<TKey>(SaveDataCollection<TKey> collection, TKey key, object defaultValue, object mutableValue)
    {
      if (this.CanMutate && mutableValue != null)
      {
        this.LoadMutate(collection, key, (T)mutableValue);
        return mutableValue;
      }
      else if (this.CanDefault && defaultValue != null)
      {
        return this.LoadOrDefault(collection, key, (T)defaultValue);
      }
      else if (this.CanCreate)
        return this.LoadOrCreate(collection, key);
      else if (this.CanDefault)
        return this.LoadOrDefault(collection, key, (T)defaultValue);
      else
      {
        Debug.LogError("Failed to load");
        throw new InvalidOperationException();
      }
    }

    public virtual T LoadOrDefault<TKey>(SaveDataCollection<TKey> collection, TKey key, T defaultValue)
    {
      throw new NotSupportedException();
    }

    public virtual T LoadOrCreate<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      throw new NotSupportedException();
    }

    public virtual void LoadMutate<TKey>(SaveDataCollection<TKey> collection, TKey key, T value)
    {
      throw new NotSupportedException();
    }
  }

  /// <summary>
  /// Strategy for types with no support; every flag is false.
  /// </summary>
  public class NullSaveTypeInfo<T> : SaveTypeInfo<T>
  {
    public NullSaveTypeInfo() : base()
    {
    }

    public override bool CanSave
    {
      get { return false; }
    }

    public override bool CanCreate
    {
      get { return false; }
    }

    public override bool CanDefault
    {
      get { return false; }
    }

    public override bool CanMutate
    {
      get { return false; }
    }

    protected override void Init()
    {
    }
  }

  public class StringSaveTypeInfo : SaveTypeInfo<string>
  {
    public StringSaveTypeInfo() : base()
    {
    }

    public override bool CanSave
    {
      get { return true; }
    }

    public override bool CanCreate
    {
      get { return true; }
    }

    public override bool CanDefault
    {
      get { return true; }
    }

    public override bool CanMutate
    {
      get { return false; }
    }

    protected override void Init()
    {
    }

    public override void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, string value)
    {
      collection.SetString(key, value);
    }

    /// <summary>
    /// A missing key loads as an empty string rather than null.
    /// </summary>
    public override string LoadOrCreate<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      return collection.GetString(key) ?? string.Empty;
    }

    public override string LoadOrDefault<TKey>(SaveDataCollection<TKey> collection, TKey key, string defaultValue)
    {
      return collection.GetString(key) ?? defaultValue;
    }
  }

  /// <summary>
  /// Used for CLR primitives and decimal; values go through SetPrimitive and GetPrimitive.
  /// </summary>
  public class PrimitiveSaveTypeInfo<T> : SaveTypeInfo<T> where T : struct
  {
    public PrimitiveSaveTypeInfo()
      : base()
    {
    }

    public override bool CanSave
    {
      get { return true; }
    }
    
    public override bool CanCreate
    {
      get { return true; }
    }

    public override bool CanDefault
    {
      get { return true; }
    }

    public override bool CanMutate
    {
      get { return false; }
    }

    protected override void Init()
    {
    }

    public override void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, T value)
    {
      collection.SetPrimitive(key, value);
    }

    public override T LoadOrCreate<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      // new T() is the zero value, so a missing int loads as 0 and a missing bool as false.
      return collection.GetPrimitive<T>(key, new T());
    }

    public override T LoadOrDefault<TKey>(SaveDataCollection<TKey> collection, TKey key, T defaultValue)
    {
      return collection.GetPrimitive<T>(key, defaultValue);
    }
  }

  /// <summary>
  /// Closed over the inner type T but typed as T?, so NullableSaveTypeInfo&lt;float&gt; handles
  /// float?.
  /// </summary>
  public class NullableSaveTypeInfo<T> : SaveTypeInfo<T?> where T : struct
  {
    public NullableSaveTypeInfo()
      : base()
    {
    }

    public override bool CanSave
    {
      get { return true; }
    }

    public override bool CanCreate
    {
      get { return true; }
    }

    public override bool CanDefault
    {
      get { return true; }
    }

    public override bool CanMutate
    {
      get { return false; }
    }

    protected override void Init()
    {
    }

    public override void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, T? value)
    {
      // A null value deletes the key rather than writing a marker, so a later load sees the key as
      // absent.
      if (value.HasValue)
        collection.SetPrimitive(key, value.Value);
      else
        collection.Delete(key);
    }

    public override T? LoadOrCreate<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      return collection.GetNullable<T>(key);
    }

    public override T? LoadOrDefault<TKey>(SaveDataCollection<TKey> collection, TKey key, T? defaultValue)
    {
      var value = collection.GetNullable<T>(key);
      // A stored value wins; the default is used only when GetNullable returns no value.
      return value.HasValue ? value : defaultValue;
    }
  }

  /// <summary>
  /// Sequence strategy: it can save any IEnumerable&lt;TItem&gt; but can create only the exact
  /// interface type.
  /// </summary>
  public class EnumerableSaveTypeInfo<T, TItem> : SaveTypeInfo<T> where T : IEnumerable<TItem>
  {
    public EnumerableSaveTypeInfo()
      : base()
    {
    }

    public SaveTypeInfo<TItem> ItemSaveTypeInfo { get; private set; }

    public override bool CanSave
    {
      get { return true; }
    }

    public override bool CanCreate
    {
      // LoadOrCreate returns the iterator from LoadOrCreateHelper, which casts to
      // IEnumerable<TItem> but not to a concrete type such as List<int>, so creation is limited to
      // that interface.
      get { return typeof(T) == typeof(IEnumerable<TItem>); }
    }

    public override bool CanDefault
    {
      get { return false; }
    }

    public override bool CanMutate
    {
      get { return false; }
    }

    protected override void Init()
    {
      this.ItemSaveTypeInfo = SaveTypeInfo.FromType<TItem>();
    }

    /// <summary>
    /// Items go into a child SaveList at the key, indexed from 0 in enumeration order; a null
    /// sequence deletes the key instead.
    /// </summary>
    public override void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, T value)
    {
      if (value == null)
      {
        collection.Delete(key);
        return;
      }

      var list = collection.GetOrCreateCollection<SaveList, int>(key);
      // Clearing first keeps a sequence shorter than the last one saved from leaving old trailing
      // items in the child list.
      list.Clear();

      var index = 0;
                    
      foreach (var item in value)
      {
        this.ItemSaveTypeInfo.Save(list, index, item);
        index++;
      }
    }

    /// <summary>
    /// Lazy: the child list is fetched and items read only when the result is enumerated, and again
    /// on each enumeration. A missing list gives an empty sequence.
    /// </summary>
    private IEnumerable<TItem> LoadOrCreateHelper<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      var data = collection.GetCollection<SaveList, int>(key);

      if (data != null)
      {
        for (var i = 0; i < data.Count; i++)
        {
          yield return this.ItemSaveTypeInfo.LoadOrCreate(data, i);
        }
      }
    }

    public override T LoadOrCreate<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      if (this.CanCreate)
      {
        return (T)(object)this.LoadOrCreateHelper(collection, key);
      }
      else
      {
        throw new NotSupportedException();
      }
    }
  }

  /// <summary>
  /// Strategy for IList&lt;TItem&gt; types; Create gives it an instantiator from the type's public
  /// parameterless constructor, and CanCreate depends on one being found.
  /// </summary>
  public class ListSaveTypeInfo<T, TItem> : SaveTypeInfo<T> where T : IList<TItem>
  {
    public ListSaveTypeInfo(Func<T> instantiator)
    {
      this.Instantiator = instantiator;
    }

    public Func<T> Instantiator { get; private set; }
    
    public SaveTypeInfo<TItem> ItemSaveTypeInfo { get; private set; }

    public override bool CanSave
    {
      get { return true; }
    }

    public override bool CanCreate
    {
      get { return this.Instantiator != null; }
    }

    public override bool CanDefault
    {
      get { return false; }
    }

    public override bool CanMutate
    {
      get { return true; }
    }

    protected override void Init()
    {
      // Resolved here rather than in the constructor so the cache already holds this instance.
      this.ItemSaveTypeInfo = SaveTypeInfo.FromType<TItem>();
    }
  }

  /// <summary>
  /// Strategy for types that save themselves into a nested collection of type TCollection.
  /// </summary>
  public class SaveableSaveTypeInfo<T, TCollection, TCollectionKey> : SaveTypeInfo<T> where T : ISaveable<TCollection> where TCollection : SaveDataCollection<TCollectionKey>, new()
  {
    public SaveableSaveTypeInfo(Func<T> instantiator)
    {
      this.Instantiator = instantiator;
    }

    public Func<T> Instantiator { get; private set; }

    public override bool CanSave
    {
      get { return true; }
    }

    public override bool CanCreate
    {
      get { return this.Instantiator != null; }
    }

    public override bool CanDefault
    {
      get { return false; }
    }

    public override bool CanMutate
    {
      get { return true; }
    }

    protected override void Init()
    {
    }

    public override void Save<TKey>(SaveDataCollection<TKey> collection, TKey key, T value)
    {
      // The child collection at the key is fetched or created, then the value writes itself into
      // it.
      var data = collection.GetOrCreateCollection<TCollection, TCollectionKey>(key);
      value.Save(data);
    }

    /// <summary>
    /// A fresh instance is loaded from the child collection when one exists; otherwise it is
    /// returned as constructed.
    /// </summary>
    public override T LoadOrCreate<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      var value = this.Instantiator();
      var data = collection.GetCollection<TCollection, TCollectionKey>(key);

      if (data != null)
        value.Load(data);

      return value;
    }

    /// <summary>
    /// Fills an existing object in place; a missing collection leaves it unchanged.
    /// </summary>
    public override void LoadMutate<TKey>(SaveDataCollection<TKey> collection, TKey key, T value)
    {
      var data = collection.GetCollection<TCollection, TCollectionKey>(key);

      if (data != null)
        value.Load(data);
    }
  }

  /// <summary>
  /// Strategy for SaveDictionary and SaveList values held directly: the collection is itself the
  /// stored data, so loading returns the nested collection at the key via GetOrCreateCollection,
  /// and the untyped Save does nothing because CanSave is false.
  /// </summary>
  public class SaveDataCollectionSaveTypeInfo<TCollection, TCollectionKey> : SaveTypeInfo<TCollection> where TCollection : SaveDataCollection<TCollectionKey>, new()
  {
    public SaveDataCollectionSaveTypeInfo()
      : base()
    {
    }

    public override bool CanSave
    {
      get { return false; }
    }

    public override bool CanCreate
    {
      get { return true; }
    }

    public override bool CanDefault
    {
      get { return false; }
    }

    public override bool CanMutate
    {
      get { return false; }
    }

    public override TCollection LoadOrCreate<TKey>(SaveDataCollection<TKey> collection, TKey key)
    {
      return collection.GetOrCreateCollection<TCollection, TCollectionKey>(key);
    }

    protected override void Init()
    {
    }
  }

  /// <summary>
  /// Nullable float held as a flag and a value in public fields marked for Unity serialization; a
  /// new instance has no value.
  /// </summary>
  [Serializable]
  public class SerializedNullableFloat
  {
    [SerializeField]
    public bool m_HasValue;
    [SerializeField]
    public float m_Value;

    public SerializedNullableFloat()
    {
      this.m_HasValue = false;
    }

    public SerializedNullableFloat(float value)
    {
      this.m_HasValue = true;
      this.m_Value = value;
    }

    /// <summary>
    /// Accepts only a boxed float or null; any other object, including a boxed double 1.0, throws
    /// ArgumentException.
    /// </summary>
    public static SerializedNullableFloat FromObject(object value)
    {
      if (value is float)
      {
        return new SerializedNullableFloat((float)value);
      }
      else if (value == null)
      {
        return new SerializedNullableFloat();
      }
      else
      {
        throw new ArgumentException();
      }
    }

    public static implicit operator SerializedNullableFloat(float value)
    {
      return new SerializedNullableFloat(value);
    }

    /// <summary>
    /// A null float? converts to an instance with no value, not to a null reference.
    /// </summary>
    public static implicit operator SerializedNullableFloat(float? value)
    {
      if (value.HasValue)
        return new SerializedNullableFloat(value.Value);
      else
        return new SerializedNullableFloat();
    }

    /// <summary>
    /// An empty instance converts to null here, while the explicit float conversion below throws
    /// InvalidCastException instead.
    /// </summary>
    public static implicit operator float?(SerializedNullableFloat value)
    {
      if (value.HasValue)
        return value.Value;
      else
        return null;
    }

    public static explicit operator float(SerializedNullableFloat value)
    {
      if (value.HasValue)
        return value.Value;
      else
        throw new InvalidCastException();
    }

    /// <summary>
    /// Equal to null when empty; against any other object the boxed Value is compared with
    /// object.Equals, so a boxed double 2.0 does not equal a wrapper holding 2f.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is SerializedNullableFloat)
        return this == (SerializedNullableFloat)obj;

      if (obj == null)
        return !this.HasValue;

      if (!this.HasValue)
        return false;

      return object.Equals(this.Value, obj);
    }

    /// <summary>
    /// Hashes as the matching float?, so equal instances share a hash and an empty one hashes like
    /// a null float?.
    /// </summary>
    public override int GetHashCode()
    {
      return ((float?)this).GetHashCode();
    }

    /// <summary>
    /// Every operator compares through float? with object.Equals, so two empty instances are equal
    /// and NaN equals NaN, unlike float's own ==.
    /// </summary>
    public static bool operator ==(SerializedNullableFloat a, SerializedNullableFloat b)
    {
      return object.Equals((float?)a, (float?)b);
    }

    public static bool operator !=(SerializedNullableFloat a, SerializedNullableFloat b)
    {
      return !object.Equals((float?)a, (float?)b);
    }

    public static bool operator ==(SerializedNullableFloat a, float b)
    {
      return object.Equals((float?)a, b);
    }

    public static bool operator !=(SerializedNullableFloat a, float b)
    {
      return !object.Equals((float?)a, b);
    }

    public static bool operator ==(float a, SerializedNullableFloat b)
    {
      return object.Equals(a, (float?)b);
    }

    public static bool operator !=(float a, SerializedNullableFloat b)
    {
      return !object.Equals(a, (float?)b);
    }

    public static bool operator ==(SerializedNullableFloat a, float? b)
    {
      return object.Equals((float?)a, b);
    }

    public static bool operator !=(SerializedNullableFloat a, float? b)
    {
      return !object.Equals((float?)a, b);
    }

    public static bool operator ==(float? a, SerializedNullableFloat b)
    {
      return object.Equals(a, (float?)b);
    }

    public static bool operator !=(float? a, SerializedNullableFloat b)
    {
      return !object.Equals(a, (float?)b);
    }

    public bool HasValue
    {
      get
      {
        return this.m_HasValue;
      }
    }

    /// <summary>
    /// Setting Value also sets HasValue; reading it when empty throws InvalidOperationException.
    /// </summary>
    public float Value
    {
      get
      {
        if (!this.m_HasValue)
          throw new InvalidOperationException();

        return this.m_Value;
      }
      set
      {
        this.m_HasValue = true;
        this.m_Value = value;
      }
    }

    /// <summary>
    /// Boxed value, or null when empty.
    /// </summary>
    public object ValueOrNull
    {
      get
      {
        return this.HasValue ? (object)this.Value : null;
      }
    }
  }
  
  /// <summary>
  /// Same design as SerializedNullableFloat, for int.
  /// </summary>
  [Serializable]
  public class SerializedNullableInt
  {
    [SerializeField]
    public bool m_HasValue;
    [SerializeField]
    public int m_Value;

    public SerializedNullableInt()
    {
      this.m_HasValue = false;
    }

    public SerializedNullableInt(int value)
    {
      this.m_HasValue = true;
      this.m_Value = value;
    }

    /// <summary>
    /// Only a boxed int or null is accepted; a boxed long 5 throws ArgumentException.
    /// </summary>
    public static SerializedNullableInt FromObject(object value)
    {
      if (value is int)
      {
        return new SerializedNullableInt((int)value);
      }
      else if (value == null)
      {
        return new SerializedNullableInt();
      }
      else
      {
        throw new ArgumentException();
      }
    }

    public static implicit operator SerializedNullableInt(int value)
    {
      return new SerializedNullableInt(value);
    }

    public static implicit operator SerializedNullableInt(int? value)
    {
      if (value.HasValue)
        return new SerializedNullableInt(value.Value);
      else
        return new SerializedNullableInt();
    }

    public static implicit operator int?(SerializedNullableInt value)
    {
      if (value.HasValue)
        return value.Value;
      else
        return null;
    }

    public static explicit operator int(SerializedNullableInt value)
    {
      if (value.HasValue)
        return value.Value;
      else
        throw new InvalidCastException();
    }

    /// <summary>
    /// Mixed-type comparison uses object.Equals on the boxed int, so a boxed long 5 does not equal
    /// a wrapper holding 5.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is SerializedNullableInt)
        return this == (SerializedNullableInt)obj;

      if (obj == null)
        return !this.HasValue;

      if (!this.HasValue)
        return false;

      return object.Equals(this.Value, obj);
    }

    public override int GetHashCode()
    {
      return ((int?)this).GetHashCode();
    }

    /// <summary>
    /// Compared through int?, so an empty instance equals a null int? and no int value.
    /// </summary>
    public static bool operator ==(SerializedNullableInt a, SerializedNullableInt b)
    {
      return object.Equals((int?)a, (int?)b);
    }

    public static bool operator !=(SerializedNullableInt a, SerializedNullableInt b)
    {
      return !object.Equals((int?)a, (int?)b);
    }

    public static bool operator ==(SerializedNullableInt a, int b)
    {
      return object.Equals((int?)a, b);
    }

    public static bool operator !=(SerializedNullableInt a, int b)
    {
      return !object.Equals((int?)a, b);
    }

    public static bool operator ==(int a, SerializedNullableInt b)
    {
      return object.Equals(a, (int?)b);
    }

    public static bool operator !=(int a, SerializedNullableInt b)
    {
      return !object.Equals(a, (int?)b);
    }

    public static bool operator ==(SerializedNullableInt a, int? b)
    {
      return object.Equals((int?)a, b);
    }

    public static bool operator !=(SerializedNullableInt a, int? b)
    {
      return !object.Equals((int?)a, b);
    }

    public static bool operator ==(int? a, SerializedNullableInt b)
    {
      return object.Equals(a, (int?)b);
    }

    public static bool operator !=(int? a, SerializedNullableInt b)
    {
      return !object.Equals(a, (int?)b);
    }

    public bool HasValue
    {
      get
      {
        return this.m_HasValue;
      }
    }

    public int Value
    {
      get
      {
        if (!this.m_HasValue)
          throw new InvalidOperationException();

        return this.m_Value;
      }
      set
      {
        this.m_HasValue = true;
        this.m_Value = value;
      }
    }

    public object ValueOrNull
    {
      get
      {
        return this.HasValue ? (object)this.Value : null;
      }
    }
  }
  
  /// <summary>
  /// Same design as SerializedNullableFloat for bool, giving a third state for no value.
  /// </summary>
  [Serializable]
  public class SerializedNullableBool
  {
    [SerializeField]
    public bool m_HasValue;
    [SerializeField]
    public bool m_Value;

    public SerializedNullableBool()
    {
      this.m_HasValue = false;
    }

    public SerializedNullableBool(bool value)
    {
      this.m_HasValue = true;
      this.m_Value = value;
    }

    public static SerializedNullableBool FromObject(object value)
    {
      if (value is bool)
      {
        return new SerializedNullableBool((bool)value);
      }
      else if (value == null)
      {
        return new SerializedNullableBool();
      }
      else
      {
        throw new ArgumentException();
      }
    }

    public static implicit operator SerializedNullableBool(bool value)
    {
      return new SerializedNullableBool(value);
    }

    public static implicit operator SerializedNullableBool(bool? value)
    {
      if (value.HasValue)
        return new SerializedNullableBool(value.Value);
      else
        return new SerializedNullableBool();
    }

    public static implicit operator bool?(SerializedNullableBool value)
    {
      if (value.HasValue)
        return value.Value;
      else
        return null;
    }

    /// <summary>
    /// An empty instance throws InvalidCastException here, while the implicit bool? conversion
    /// gives null.
    /// </summary>
    public static explicit operator bool(SerializedNullableBool value)
    {
      if (value.HasValue)
        return value.Value;
      else
        throw new InvalidCastException();
    }

    /// <summary>
    /// An empty instance equals null but neither true nor false.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is SerializedNullableBool)
        return this == (SerializedNullableBool)obj;

      if (obj == null)
        return !this.HasValue;

      if (!this.HasValue)
        return false;

      return object.Equals(this.Value, obj);
    }

    public override int GetHashCode()
    {
      return ((bool?)this).GetHashCode();
    }

    public static bool operator ==(SerializedNullableBool a, SerializedNullableBool b)
    {
      return object.Equals((bool?)a, (bool?)b);
    }

    public static bool operator !=(SerializedNullableBool a, SerializedNullableBool b)
    {
      return !object.Equals((bool?)a, (bool?)b);
    }

    public static bool operator ==(SerializedNullableBool a, bool b)
    {
      return object.Equals((bool?)a, b);
    }

    public static bool operator !=(SerializedNullableBool a, bool b)
    {
      return !object.Equals((bool?)a, b);
    }

    public static bool operator ==(bool a, SerializedNullableBool b)
    {
      return object.Equals(a, (bool?)b);
    }

    public static bool operator !=(bool a, SerializedNullableBool b)
    {
      return !object.Equals(a, (bool?)b);
    }

    public static bool operator ==(SerializedNullableBool a, bool? b)
    {
      return object.Equals((bool?)a, b);
    }

    public static bool operator !=(SerializedNullableBool a, bool? b)
    {
      return !object.Equals((bool?)a, b);
    }

    public static bool operator ==(bool? a, SerializedNullableBool b)
    {
      return object.Equals(a, (bool?)b);
    }

    public static bool operator !=(bool? a, SerializedNullableBool b)
    {
      return !object.Equals(a, (bool?)b);
    }

    public bool HasValue
    {
      get
      {
        return this.m_HasValue;
      }
    }

    /// <summary>
    /// Reading Value when empty throws, so check HasValue or use ValueOrNull first.
    /// </summary>
    public bool Value
    {
      get
      {
        if (!this.m_HasValue)
          throw new InvalidOperationException();

        return this.m_Value;
      }
      set
      {
        this.m_HasValue = true;
        this.m_Value = value;
      }
    }

    public object ValueOrNull
    {
      get
      {
        return this.HasValue ? (object)this.Value : null;
      }
    }
  }
}
