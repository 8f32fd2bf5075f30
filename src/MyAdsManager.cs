using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.ExternalServices.IAP;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;

/// <summary>
/// Rewarded ads (revive, shop skins) and the no-ads purchase.
/// </summary>
public class MyAdsManager : MonoBehaviour
{
    private const string NoAdsProductId = "com.alrenor.dashvalley.noads";

    public IPromise<bool> StartRewarded()
    {
        GameEvents.StartReviveRewarded();
        return AdsCenter.Instance.ShowRewarded("revive");
    }

    /// <summary>
    /// Resolves true once the ad was watched and the product unlocked, false when not watched.
    /// </summary>
    public IPromise<bool> StartRewardedForShopProduct(ShopProduct product)
    {
        return AdsCenter.Instance.ShowRewarded("shop").Then<bool>(watched => watched
            ? ShopController.UnlockProduct(product).Then(unlocked => true)
            : Promise<bool>.Resolved(false));
    }

    public void BuyNoAdsNoPromise()
    {
        GameEvents.TryBuy(NoAdsProductId);
        IAPManager.Instance.Buy(NoAdsProductId).Then(() =>
        {
            GameEvents.Bought(NoAdsProductId);
            IAPEvents.BuyNoAds();
        }).Catch(err => GameEvents.FailBuy(NoAdsProductId, err.Message));
    }
}
