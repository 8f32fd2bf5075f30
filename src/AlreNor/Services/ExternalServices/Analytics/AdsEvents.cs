/*
 * Reports ad lifecycle events for banner, interstitial and rewarded ads: request, print, shown and
 * fail. Each per-format helper calls a generic method for its stage, and all of those call
 * AdsEvent, which builds the event key and parameter dictionary and passes them to
 * AnalyticsCenter. Banner events never carry a location. Request events never carry any parameter.
 * Fail events carry only the error message, with no location.
 */
using System.Collections.Generic;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public static class AdsEvents
    {

        public static void BannerPrint()
        {
            PrintAds(AD_TYPE.Banner);
        }
        public static void InterstitialPrint(string location = null)
        {
            PrintAds(AD_TYPE.Interstitial, location);
        }
        public static void RewardedPrint(string location = null)
        {
            PrintAds(AD_TYPE.Rewarded, location);
        }

        public static void PrintAds(AD_TYPE type, string location = null)
        {
            AdsEvent("print", type, location);
        }

        public static void BannerShown()
        {
            AdsShown(AD_TYPE.Banner);
        }
        public static void InterstitialShown(string location = null)
        {
            AdsShown(AD_TYPE.Interstitial, location);
        }
        public static void RewardedShown(string location = null)
        {
            AdsShown(AD_TYPE.Rewarded, location);
        }

        public static void AdsShown(AD_TYPE type, string location = null)
        {
            AdsEvent("shown", type, location);
        }

        public static void BannerRequestAds()
        {
            RequestAds(AD_TYPE.Banner);
        }
        public static void InterstitialRequestAds()
        {
            RequestAds(AD_TYPE.Interstitial);
        }
        public static void RewardedRequestAds()
        {
            RequestAds(AD_TYPE.Rewarded);
        }

        /// <summary>
        /// Request events go out with no location and no extra parameters, so their dictionary is
        /// always empty.
        /// </summary>
        public static void RequestAds(AD_TYPE type)
        {
            AdsEvent("request", type);
        }

        public static void BannerFailed(string errorMessage)
        {
            AdsFailed(AD_TYPE.Banner, new Dictionary<string, object>() {
                {"error", errorMessage},
            });
        }
        public static void InterstitialFailed(string errorMessage)
        {
            AdsFailed(AD_TYPE.Interstitial, new Dictionary<string, object>() {
                {"error", errorMessage},
            });
        }
        public static void RewardedFailed(string errorMessage)
        {
            AdsFailed(AD_TYPE.Rewarded, new Dictionary<string, object>() {
                {"error", errorMessage},
            });
        }

        /// <summary>
        /// Location is passed as null, so a fail event holds only the given parameters, such as the
        /// "error" entry.
        /// </summary>
        public static void AdsFailed(AD_TYPE type, Dictionary<string, object> parameters = null)
        {
            AdsEvent("fail", type, null, parameters);
        }

        /// <summary>
        /// The key is the stage followed by the lower-cased enum name, so AdsEvent("fail",
        /// AD_TYPE.Rewarded) gives "fail rewarded". A null or empty location is left out rather
        /// than sent as an empty value. Extra parameters are then handed to the dictionary Add
        /// extension after the location entry.
        /// </summary>
        private static void AdsEvent(string baseKey, AD_TYPE type, string location = null, Dictionary<string, object> parameters = null)
        {
            string key = string.Format("{0} {1}", baseKey, type.ToString().ToLower());
            var dictionary = new Dictionary<string, object>();
            if(!string.IsNullOrEmpty(location))
                dictionary.Add("location", location);
            if (parameters != null)
                dictionary.Add(parameters);

            AnalyticsCenter.SendEvent(
                key,
                dictionary
            );
        }
    }
}
