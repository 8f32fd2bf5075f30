/*
 * The three ad formats, Banner, Interstitial and Rewarded, as an enum.
 */
namespace AlreNor.Services.ExternalServices.Analytics
{
    public enum AD_TYPE
    {
        Banner,
        Interstitial,
        Rewarded,
    }
}
