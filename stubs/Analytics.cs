/*
 * Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics.CustomEvent): no service can be
 * had, so each custom event is written to the log with its data.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log(string.Format("Analytics: {0} {{{1}}}", customEventName, string.Join(", ", eventData.Select(d => d.Key + "=" + d.Value))));
        }
    }
}
