/*
 * Connects the app to Tenjin and forwards analytics events to it, working as a Unity component
 * rather than a plain provider. Start gets the SDK instance, opts in the listed device fields and
 * connects. Each return from pause fetches the instance again and reconnects. Init through the
 * provider interface does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// Set up in Start by Unity, not through Init; until then it is not ready and gets no
    /// events.
    /// </summary>
    public class TenjinProvider : MonoBehaviour, IAnalyticsProvider
    {
        public BaseTenjin TenjinInstance;
        static readonly string API_KEY = "YOUR_TENJIN_API_KEY";

        public TenjinProvider()
        {
        }

        public bool IsReady => TenjinInstance != null;

        void Start()
        {
            TenjinInstance = Tenjin.getInstance(API_KEY);

            // Names of the device and install fields opted in for Tenjin.
            var optList = new List<string> {
                "ip_address", 
                "advertising_id", 
                "developer_device_id", 
                "limit_ad_tracking", 
                "referrer", 
                "iad", 
                "os_version", 
                "build_id", 
                "device", 
                "platform", 
                "os_version_release", 
                "connection_type", 
                "timezone" 
            };

            // Passing user opt-in values
            TenjinInstance.OptInParams(optList);

            // Sends install/open event to Tenjin's servers
            TenjinInstance.Connect();
        }

        void IAnalyticsProvider.Init()
        {
            return;
        }

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            if (parameters != null && parameters.ContainsKey("value"))
            {
				// Only the "value" entry is passed, converted to text; every other parameter is
				// dropped.
				TenjinInstance.SendEvent(key, parameters["value"].ToString());

            }
			else
			{
				// With no parameters or no "value" entry, only the key is sent.
				TenjinInstance.SendEvent(key);
			}
        }

        private void OnApplicationPause(bool pause)
        {
			// Acts only on resume, not on pause: the instance is fetched again before
			// reconnecting.
			if (!pause)
            {
				TenjinInstance = Tenjin.getInstance(API_KEY);

				TenjinInstance.Connect();
            }
        }
    }
}
