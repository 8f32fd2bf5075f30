using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    // Sends each event to every ready provider; before Init there are none and events go nowhere.
    public static class AnalyticsCenter
    {
        private static readonly List<IAnalyticsProvider> _providers = new List<IAnalyticsProvider>();

        public static void Init()
        {
            if (_providers.Count > 0)
                return;
            var tenjin = new GameObject("TenjinProvider");
            GameObject.DontDestroyOnLoad(tenjin);
            _providers.Add(new FacebookAnalytics());
            _providers.Add(new GameAnalyticsProvider());
            _providers.Add(new UnityAnalytics());
            _providers.Add(tenjin.AddComponent<TenjinProvider>());
            foreach (var provider in _providers)
                provider.Init();
        }

        // All providers get the same dictionary, in turn (a provider may change it for the next ones).
        // A provider's exception is logged and does not stop the others.
        public static void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            foreach (var provider in _providers)
            {
                try
                {
                    if (provider.IsReady)
                        provider.SendEvent(key, parameters);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The value goes under "value", boxed as a float.
        public static void SendEvent(string key, float value, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            parameters["value"] = value;
            SendEvent(key, parameters);
        }
    }
}
