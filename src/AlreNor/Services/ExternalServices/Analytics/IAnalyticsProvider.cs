/*
 * AnalyticsCenter calls Init once per provider, then SendEvent only while IsReady, with a fresh
 * parameter copy.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public interface IAnalyticsProvider
    {
        bool IsReady { get; }
        void Init();
        void SendEvent(string key, Dictionary<string, object> parameters = null);
    }
}
