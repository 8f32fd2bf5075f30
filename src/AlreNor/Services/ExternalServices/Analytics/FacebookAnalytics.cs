/*
 * Forwards analytics events to the Facebook SDK as app events. A colon-separated key is first
 * split into an event name plus parameters, and a numeric "value" entry is pulled out as the
 * event's value sum. IsReady follows the SDK's own initialized flag.
 */
using System.Collections.Generic;
using Facebook.Unity;
using AlreNor.Tools.Facebook;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public class FacebookAnalytics : IAnalyticsProvider
    {
        public FacebookAnalytics()
        {
        }

        public bool IsReady => FB.IsInitialized;

        public void Init()
        {
            FbWraper.Init();
		}

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            bool useLogEvent = false;
            float eventValue = 0;

            // A key such as "buy:coins:pack2" logs event "buy" with name="coins" and key2="pack2".
            // These entries are written into the caller's dictionary and overwrite entries with
            // the same name.
            var splitKey = key.Split(':');
            var mainKey = splitKey[0];

            if (parameters == null)
            {
                useLogEvent = true;
                parameters = new Dictionary<string, object>();
            }

            if (splitKey.Length > 1)
            {
                for (int i = 1; i < splitKey.Length; i++)
                {
                    var parameterKey = "key" + i;
                    if (i == 1)
                        parameterKey = "name";

                    parameters[parameterKey] = splitKey[i];
                }
            }

            if (parameters.ContainsKey("value"))
            {
                // The value must be a boxed float, or the cast throws InvalidCastException. It is
                // removed from the dictionary and sent as the value sum; without it the event is
                // logged with no value.
                eventValue = (float)parameters["value"];
                parameters.Remove("value");
            }
            else
            {
                useLogEvent = true;
            }

            if (useLogEvent) { FB.LogAppEvent(mainKey, parameters: parameters);
            } else { FB.LogAppEvent(mainKey, eventValue, parameters);
            }
        }
    }
}
