/*
 * Stand-in for the Unity engine's object model (UnityEngine.Object, ScriptableObject, TextAsset):
 * names, destruction at the end of the frame, the engine's null check (a destroyed object equals
 * null), Instantiate as a deep copy of the serialized state, and finding live objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_Id = ++s_NextId;
        string m_Name;
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID() { return m_Id; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_Destroyed;
            bool bNull = (object)b == null || b.m_Destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && this == null; }
        public override int GetHashCode() { return m_Id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            Host.s_PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
            {
                obj.DestroyNow();
            }
        }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A component or child object marks its root as kept here, whereas Unity only keeps
            // root objects this way and warns for the others.
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.s_All.ToArray())
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (var component in go.m_Components)
                {
                    if (type.IsInstanceOfType(component))
                    {
                        found.Add(component);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Copier.Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Copier.Instantiate(original, parent, worldPositionStays);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // The new asset is named after its type's short name in this stub, whereas Unity gives
            // a ScriptableObject made by CreateInstance an empty name.
            so.name = type.Name;
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }
}
