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
            var tenjin = new GameObject("TenjinProvider");
            GameObject.DontDestroyOnLoad(tenjin);
            _providers.Add(new FacebookAnalytics());
            _providers.Add(new GameAnalyticsProvider());
            _providers.Add(new UnityAnalytics());
            _providers.Add(tenjin.AddComponent<TenjinProvider>());
            foreach (var provider in _providers)
                provider.Init();
        }

        // Each provider gets its own copy of the parameters, so what one changes the others do not see.
        // A provider's exception is logged and does not stop the others.
        public static void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            parameters = parameters ?? new Dictionary<string, object>();
            foreach (var provider in _providers)
            {
                try
                {
                    if (provider.IsReady)
                        provider.SendEvent(key, new Dictionary<string, object>(parameters));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The value goes under "value", boxed as a float, in a copy: the caller's dictionary is left as it was.
        public static void SendEvent(string key, float value, Dictionary<string, object> parameters = null)
        {
            var withValue = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
            withValue["value"] = value;
            SendEvent(key, withValue);
        }
    }
}
