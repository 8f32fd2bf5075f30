/*
 * Sends a "buy no ads" event with no parameters through AnalyticsCenter.
 */
namespace AlreNor.Services.ExternalServices.Analytics
{
    public class IAPEvents
    {
        public IAPEvents()
        {
        }

        public static void BuyNoAds()
        {
            AnalyticsCenter.SendEvent("buy no ads");
        }
    }
}
