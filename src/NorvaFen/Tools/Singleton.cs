/*
 * Non-generic singleton base, and the registry that Instance goes through: a registered instance
 * that has not been destroyed, else the one in the scene, initialised on first access.
 */
using System;
using System.Collections.Generic;

namespace NorvaFen.Tools
{
    public abstract class Singleton
    {
    }

    public static class Singletons
    {
        private static readonly Dictionary<Type, object> s_Instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            object instance;
            if (s_Instances.TryGetValue(typeof(T), out instance) && !(instance is UnityEngine.Object && (UnityEngine.Object)instance == null))
            {
                return (T)instance;
            }

            var found = typeof(UnityEngine.Object).IsAssignableFrom(typeof(T)) ? UnityEngine.Object.FindObjectOfType(typeof(T)) as MonoSingleton : null;
            if (found == null)
            {
                return null;
            }
            found.InitOrAwake();
            RegisterSingleton(typeof(T), found);
            return found as T;
        }

        public static void RegisterSingleton(Type type, object instance)
        {
            s_Instances[type] = instance;
        }
    }
}
