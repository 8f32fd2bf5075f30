/*
 * Provides a fixed set of event keys as static instances of a class whose constructor is private,
 * so no other names can be created. The implicit string conversion lets each instance be passed or
 * compared wherever a string key is expected. GameAnalyticsProvider relies on this to choose how
 * to report an event.
 */
using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public sealed class CommonEventName
    {
        private CommonEventName(string eventName)
        {
            _eventName = eventName;
        }

        /// <summary>
        /// Returns the stored text, not the field name, so InAppTransactionLaunched becomes
        /// "IAP_LAUNCHED".
        /// </summary>
        public static implicit operator String (CommonEventName e)
        {
            return e._eventName;
        }

        private string _eventName;

        public static CommonEventName StartGame = new CommonEventName("START_GAME");
        public static CommonEventName EndGame = new CommonEventName("END_GAME");
        public static CommonEventName ShowInterstitial = new CommonEventName("SHOW_INTERSTITIAL");
        public static CommonEventName ShowRewarded = new CommonEventName("SHOW_REWARDED");
        public static CommonEventName BuyProduct = new CommonEventName("BUY_PRODUCT");
        public static CommonEventName InAppTransactionLaunched = new CommonEventName("IAP_LAUNCHED");
        public static CommonEventName InAppTransactionSucceeded = new CommonEventName("IAP_SUCCEEDED");
        public static CommonEventName InAppTransactionFailed = new CommonEventName("IAP_FAILED");
        public static CommonEventName EarnedExperience = new CommonEventName("EARNED_EXPERIENCE");
        public static CommonEventName EarnedResources = new CommonEventName("EARNED_RESOURCES");
        public static CommonEventName SpentResources = new CommonEventName("SPENT_RESOURCES");
    }
}
