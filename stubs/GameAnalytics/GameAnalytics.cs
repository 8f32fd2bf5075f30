// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK), an analytics service: plain, prints each call.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete, Fail }

    public enum GAResourceFlowType { Source, Sink }

    public class GameAnalytics : UnityEngine.MonoBehaviour
    {
        static void Print(string line) => Console.WriteLine("[GameAnalytics] " + line);

        /// <summary>
        /// These calls only print, while the GameAnalytics SDK sends its events to the
        /// GameAnalytics servers.
        /// </summary>
        public static void Initialize() => Print("initialize");

        public static void NewProgressionEvent(GAProgressionStatus status, string p1, string p2) =>
            Print($"progression {status} {p1} {p2}".TrimEnd());

        public static void NewProgressionEvent(GAProgressionStatus status, string p1, string p2, string p3, int score) =>
            Print($"progression {status} {p1} {p2} {p3}".TrimEnd() + " score=" + score);

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            Print($"resource {flowType} {currency} {amount} {itemType} {itemId}");

        public static void NewDesignEvent(string eventName, float eventValue) => Print($"design {eventName} {eventValue}");
    }
}
