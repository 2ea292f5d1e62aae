/*
 * Serves shared WaitForSeconds objects from a persistent singleton, so coroutines that wait the
 * same time reuse one instance, and starts coroutines for code with no MonoBehaviour of its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    public class CoroutineHelper : SingletonMono<CoroutineHelper>
    {
        #region Waits
        [SerializeField] private List<float> waits = new List<float>();
        Dictionary<float, WaitForSeconds> waitDictionary = new Dictionary<float, WaitForSeconds>();
        #endregion

        #region Initialize
        protected override void OnInitialize()
        {
            Persist();
        }
        #endregion

        #region Wait
        private WaitForSeconds wait(float seconds)
        {
            // Keys come from Round(2); a new key creates its wait once and is also listed in waits
            // for the Inspector.
            seconds = seconds.Round(2);

            if (!waitDictionary.ContainsKey(seconds))
            {
                WaitForSeconds waitObject = new WaitForSeconds(seconds);
                waitDictionary[seconds] = waitObject;
                waits.Add(seconds);
            }

            return waitDictionary[seconds];
        }
        #endregion

        #region Static
        public static WaitForSeconds Wait(float seconds) => Instance.wait(seconds);
        public static Coroutine Run(IEnumerator func) => Instance.StartCoroutine(func);
        #endregion
    }
}
