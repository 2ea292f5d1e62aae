/*
 * Part of the Unity engine stand-in: calls the magic methods (Awake, OnEnable, Start, Update, ...)
 * that the engine finds by name on a component, whatever their access, and runs the enable,
 * disable and destroy sequences that active state and destruction cause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            MethodInfo method;
            if (!s_Methods.TryGetValue((type, name), out method))
            {
                for (var t = type; t != null && t != typeof(Object) && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && !m.IsAbstract && !m.IsGenericMethod);
                }
                s_Methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Calls the named method if the component has one; an exception is logged, as the engine does.</summary>
        internal static void Call(Component component, string name, params object[] args)
        {
            var method = Find(component.GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                var result = method.Invoke(component, method.GetParameters().Length == 0 ? null : args);
                if (result is System.Collections.IEnumerator && component is MonoBehaviour)
                {
                    ((MonoBehaviour)component).StartCoroutine((System.Collections.IEnumerator)result);
                }
            }
            catch (TargetInvocationException e)
            {
                Host.Exception(e.InnerException);
            }
        }

        internal static void Awaken(Component component)
        {
            if (component.m_Destroyed)
            {
                return;
            }
            if (!component.m_Awoken)
            {
                component.m_Awoken = true;
                Call(component, "Awake");
            }
            var behaviour = component as Behaviour;
            if (behaviour != null && behaviour.enabled && !behaviour.m_OnEnabled && !behaviour.m_Destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.m_OnEnabled = true;
                Call(behaviour, "OnEnable");
            }
        }

        static void Disable(Component component)
        {
            if (component.m_OnEnabled)
            {
                component.m_OnEnabled = false;
                Call(component, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour behaviour, bool enabled)
        {
            if (enabled)
            {
                Awaken(behaviour);
            }
            else
            {
                Disable(behaviour);
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (Host.Loading)
            {
                return;
            }
            if (active)
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                foreach (var component in go.m_Components.ToArray())
                {
                    Awaken(component);
                }
            }
            else
            {
                foreach (var component in go.m_Components.ToArray())
                {
                    Disable(component);
                    (component as MonoBehaviour)?.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    HierarchyActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void Destroying(Component component)
        {
            Disable(component);
            (component as MonoBehaviour)?.StopAllCoroutines();
            if (component.m_Awoken)
            {
                Call(component, "OnDestroy");
            }
        }

        internal static void ParentChanged(Transform transform)
        {
            foreach (var component in transform.gameObject.m_Components.ToArray())
            {
                Call(component, "OnTransformParentChanged");
            }
            foreach (var child in transform.m_Children.ToArray())
            {
                ParentChanged(child);
            }
        }
    }
}
