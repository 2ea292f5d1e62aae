/*
 * Loads the ScriptableObject asset named after type T from a Resources folder on first access and
 * runs its OnInitialize once per load.
 */
using UnityEngine;
namespace SYLELIX
{
    public class SingletonSO<T> : ScriptableObject where T : SingletonSO<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                Initialize();
                return _instance;
            }
        }

        public static void Initialize()
        {
            if (_instance == null)
            {
                // Uses the type name without its namespace.
                string[] parts = typeof(T).ToString().Split('.');
                string name = parts.Last();
                _instance = (T)Resources.Load(name);
                _instance.OnInitialize();
            }
        }

        protected virtual void OnInitialize() { }

        public void Save()
        {
        }
    }
}
