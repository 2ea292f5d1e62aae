/*
 * Gives each component type T one scene instance. Instance finds an existing one or creates a
 * GameObject named after the type with a leading tilde, and runs OnInitialize for each newly
 * assigned instance. Awake destroys any other copy, and Persist keeps the instance across scene
 * loads.
 */
using UnityEngine;

namespace SYLELIX
{
    public abstract class SingletonMono<T> : MonoBehaviour
        where T : SingletonMono<T>
    {
        #region Instance
        private static T _instance;

        [HideInInspector] public bool isPersistant;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        string[] parts = typeof(T).ToString().Split('.');
                        string name = parts.Last();
                        GameObject go = new GameObject("~" + name);
                        _instance = go.AddComponent<T>();
                    }

                    if (_instance != null)
                    {
                        // Reset so that a replacement instance, found after the old one was
                        // destroyed, is initialized too.
                        hasBeenInit = false;
                        _instance.InternalInit();
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region Initialization
        protected static bool hasBeenInit = false;

        public static void Initialize()
        {
            Instance.InternalInit();
        }
        void InternalInit()
        {
            if (hasBeenInit)
                return;

            hasBeenInit = true;

            OnInitialize();
        }
        protected virtual void OnInitialize()
        {
        }
        #endregion

        #region Unity Methods
        protected virtual void Awake()
        {
            // Reading Instance here can claim this object when none is held yet; any other copy
            // loses its whole GameObject.
            if (Instance != this)
                Destroy(gameObject);
        }
        #endregion

        #region Persistence
        public void Persist()
        {
            if (Application.isPlaying)
            {
                // DontDestroyOnLoad applies only to root objects, so a child is flagged as
                // persistent but is not kept.
                if (transform.root == transform) //is not a child
                {
                    DontDestroyOnLoad(gameObject);
                }
                isPersistant = true;
            }
        }
        #endregion
    }
}
