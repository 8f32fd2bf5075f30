/*
 * Maps the app's event keys onto GameAnalytics SDK calls. START_GAME and END_GAME become
 * progression events, earned and spent resources become resource events, IAP_SUCCEEDED sends
 * nothing, and every other key becomes a design event. Every branch reads from parameters, so
 * callers must pass a non-null dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public class GameAnalyticsProvider : IAnalyticsProvider
    {
        public GameAnalyticsProvider()
        {
        }

        public bool IsReady => true;

        public void Init()
        {
            // The GameAnalytics component is added to a new scene object before Initialize is
            // called.
            new GameObject("GameAnalytics").AddComponent<GameAnalytics>();
            GameAnalytics.Initialize();
        }

        public void SendEvent(string key, Dictionary<string, object> parameters)
        {
            if (string.Equals(key, (string)CommonEventName.StartGame))
            {
                // "progression01" is required and a missing key throws KeyNotFoundException;
                // "progression02" is optional.
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, parameters["progression01"].ToString(), parameters.ContainsKey("progression02") ? parameters["progression02"].ToString() : null);
            }
            else if (string.Equals(key, (string)CommonEventName.EndGame))
            {
                var status = (string)parameters["status"];
                // status must be a string: only "fail" gives Fail, and any other text counts as
                // Complete. Score goes through Convert.ToInt32, which rounds to even, so 12.5f
                // becomes 12 and 13.5f becomes 14.
                GameAnalytics.NewProgressionEvent(status.Equals("fail") ? GAProgressionStatus.Fail : GAProgressionStatus.Complete, parameters["progression01"].ToString(), parameters.ContainsKey("progression02") ? parameters["progression02"].ToString() : null, null, parameters.ContainsKey("score") ? System.Convert.ToInt32(parameters["score"]) : 0);
            }
            else if(string.Equals(key, (string)CommonEventName.InAppTransactionSucceeded))
            {
            }
            else if (string.Equals(key, (string)CommonEventName.EarnedResources) || string.Equals(key, (string)CommonEventName.SpentResources))
            {
                // All four entries must be present; name, itemType and itemId must be strings and
                // amount a boxed float, as GameEvents.ResourcesEarned and ResourcesSpent supply.
                GameAnalytics.NewResourceEvent(
                    string.Equals(key, (string)CommonEventName.EarnedResources) ? GAResourceFlowType.Source : GAResourceFlowType.Sink, 
                    (string)parameters["name"],
                    (float)parameters["amount"],
                    (string)parameters["itemType"],
                    (string)parameters["itemId"]
                );
            }
            else
            {
                // Without a "value" entry the design event counts 1; when the entry is present it
                // must be a boxed float.
                GameAnalytics.NewDesignEvent(key, parameters.ContainsKey("value") ? (float)parameters["value"] : 1);
            }
        }
    }
}
