/*
 * Lazily creates one plain C# instance of T through its public parameterless constructor and runs
 * OnInitialize once, on first access.
 */
using UnityEngine;

namespace SYLELIX
{
    public abstract class Singleton<T>
        where T : Singleton<T>
    {
        #region Instance
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)System.Activator.CreateInstance(typeof(T));
                   _instance.InternalInit();
                }

                return _instance;
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// The flag is static per closed generic type, so each T has its own. Initialize can be
        /// called to force setup early.
        /// </summary>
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
    }
}
