/*
 * Measures how long the app was out of focus. When focus is lost, it saves the current UTC time as
 * text in memory and in PlayerPrefs. When focus returns, it parses that text and passes the
 * elapsed whole seconds to OnTimeLapse. OnInitialize loads the saved text, so a focus event after
 * start-up can measure from the last saved loss of focus.
 */
using System;
using UnityEngine;

namespace SYLELIX
{
    public class TimeLapse : SingletonMono<TimeLapse>
    {
        [SerializeField] string timeStamp;

        public Action<int> OnTimeLapse;

        protected override void OnInitialize()
        {
            timeStamp = PlayerPrefs.GetString("TimeLapse");
        }

        void OnApplicationFocus(bool didFocus)
        {
            if (!didFocus)
            {
                timeStamp = DateTime.UtcNow.ToString();
                PlayerPrefs.SetString("TimeLapse", timeStamp);
            }

            else if (!string.IsNullOrEmpty(timeStamp))
            {
                TimeSpan difference = DateTime.UtcNow - timeStamp.Parse<DateTime>();
                // The cast truncates toward zero, so 89.9 seconds is reported as 89.
                int seconds = (int)difference.TotalSeconds;
                Debug.Log("Time Lapse: " + seconds + " s");
                if (OnTimeLapse != null)
                {
                    OnTimeLapse(seconds);
                }
            }
        }
    }
}
