using System;
using AlreNor.Libs.JSON;
using RSG;
using Store;

namespace AlreNor.Services.ExternalServices.IAP
{
    public class IAPManager
    {
        public static IAPManager Instance { get; } = new IAPManager();

        // {"localizedPriceString"} of the product, or null when the store knows no price for it.
        public JSONNode GetLocalizedInfos(string productId)
        {
            var price = StoreClient.GetLocalizedPriceString(productId);
            return price == null ? null : new JSONObject().Add("localizedPriceString", price);
        }

        // Resolves once paid; rejects when the store answers unpaid.
        public IPromise Buy(string productId)
        {
            var promise = new Promise();
            StoreClient.Purchase(productId, receipt => promise.Resolve(), error => promise.Reject(new Exception("Purchase of " + productId + " failed: " + error)));
            return promise;
        }
    }
}
