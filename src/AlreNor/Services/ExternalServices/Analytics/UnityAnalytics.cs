/*
 * Sends events to Unity Analytics as custom events, splitting colon-separated keys the same way
 * FacebookAnalytics does. IsReady mirrors Analytics.enabled, and Init does nothing.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace AlreNor.Services.ExternalServices.Analytics
{
    using Analytics = UnityEngine.Analytics.Analytics;
    public class UnityAnalytics : IAnalyticsProvider
    {
        public UnityAnalytics()
        {
        }

        public bool IsReady => Analytics.enabled;

        public void Init()
        {
            return;
        }

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            // A key such as "level:forest" sends custom event "level" with name="forest". A null
            // dictionary is replaced by an empty one, and a dictionary that is passed in gets
            // these entries written into it.
            string[] splitKey = key.Split(':');
            var mainKey = splitKey[0];

            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }
            if (splitKey.Length > 1)
            {
                for (int i = 1; i < splitKey.Length; i++)
                {
                    string parameterKey = "key" + i;
                    if (i == 1)
                        parameterKey = "name";

                    parameters[parameterKey] = splitKey[i];
                }
            }

            Analytics.CustomEvent(mainKey, parameters);
        }
    }
}
