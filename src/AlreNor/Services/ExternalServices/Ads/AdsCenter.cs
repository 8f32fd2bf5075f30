/*
 * Wraps the rewarded-ad network in a promise: a request event is sent first, then the show
 * callbacks report shown or failed and settle the promise.
 */
using System;
using AdNetwork;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class AdsCenter
    {
        public static AdsCenter Instance { get; } = new AdsCenter();

        public bool IsRewardedReady
        {
            get { return RewardedAds.IsReady; }
        }

        // Resolves with whether the ad was watched to the end; rejects when it could not be shown.
        public IPromise<bool> ShowRewarded(string location)
        {
            var promise = new Promise<bool>();
            AdsEvents.RewardedRequestAds();
            // A false watched value still resolves the promise, so callers check the value rather
            // than relying on rejection.
            RewardedAds.Show(location, watched =>
            {
                AdsEvents.RewardedShown(location);
                promise.Resolve(watched);
            }, error =>
            {
                AdsEvents.RewardedFailed(error);
                promise.Reject(new Exception("Rewarded ad failed: " + error));
            });
            return promise;
        }
    }
}
