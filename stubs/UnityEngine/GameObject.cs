/*
 * Stand-in for the Unity engine's GameObject: components (a RectTransform replaces the Transform
 * when asked for), active state through the hierarchy with the Awake/OnEnable/OnDisable calls it
 * causes, component lookups by class or interface, and SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_DontDestroyOnLoad;
        bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformType = components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            s_All.Add(this);
            foreach (var type in components.Where(t => t != transformType))
            {
                AddComponent(type);
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity rejects a tag that is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy)
            {
                Lifecycle.HierarchyActiveChanged(this, !was);
            }
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return ReplaceTransform();
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!require.m_Type.IsAbstract && GetComponent(require.m_Type) == null)
                {
                    AddComponent(require.m_Type);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            if (activeInHierarchy && !Host.Loading)
            {
                Lifecycle.Awaken(component);
            }
            return component;
        }

        RectTransform ReplaceTransform()
        {
            var old = m_Transform;
            if (old is RectTransform)
            {
                return (RectTransform)old;
            }
            var rect = new RectTransform();
            rect.m_GameObject = this;
            rect.CopyFrom(old);
            rect.localPosition = old.localPosition;
            m_Components[m_Components.IndexOf(old)] = rect;
            m_Transform = rect;
            old.m_Destroyed = true;
            return rect;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in m_Components)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return m_Components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go.m_Components.OfType<T>());
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        #endregion

        /// <summary>
        /// The options argument is ignored, so nothing is reported when no component receives the
        /// message, while Unity with RequireReceiver logs an error in that case.
        /// </summary>
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var component in m_Components.OfType<MonoBehaviour>().ToArray())
            {
                for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                    if (method != null)
                    {
                        method.Invoke(component, method.GetParameters().Length == 1 ? new object[1] : null);
                        break;
                    }
                }
            }
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            foreach (var child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (var component in m_Components.ToArray())
            {
                if (!(component is Transform))
                {
                    component.DestroyNow();
                }
            }
            if (m_Transform.m_Parent != null)
            {
                m_Transform.m_Parent.m_Children.Remove(m_Transform);
                m_Transform.m_Parent = null;
            }
            m_Transform.m_Destroyed = true;
            m_Destroyed = true;
            s_All.Remove(this);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        /// <summary>
        /// Only the one-type constructor is given here, while Unity also offers constructors that
        /// take two or three required types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }
}
